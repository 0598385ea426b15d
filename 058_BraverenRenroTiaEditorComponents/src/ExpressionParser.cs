/*
 * Parses a search string into a tree of operator and literal nodes. Parse runs four stages in
 * order: split on spaces while honouring quotes, classify each token as an operator (or, and, not,
 * any case) or a literal, normalize by inserting the default operator between adjacent terms and
 * cancelling doubled nots, then build the tree recursively by splitting on the binary operator
 * with the smallest enum value. A sub-sequence that cannot be reduced throws
 * ExpressionParserException carrying that sub-sequence.
 */
using System;
using System.Collections.Generic;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Carries the node list that could not be reduced, so a caller can see which part of the
    /// expression failed.
    /// </summary>
    public class ExpressionParserException : Exception
    {
        private List<ExpressionNode> _expression;

        public ExpressionParserException(List<ExpressionNode> expression)
        {
            _expression = expression;
        }

        public List<ExpressionNode> Expression
        {
            get { return _expression; }
        }
    }

    public class ExpressionNode
    {
        List<ExpressionNode> _children;

        public List<ExpressionNode> Children
        {
            get
            {
                // Created on first access, so leaf literals that never get children never allocate
                // a list.
                if (null == _children)
                {
                    _children = new List<ExpressionNode>();
                }
                return _children;
            }
        }
    }

    public class OpExpressionNode : ExpressionNode
    {
        ExpressionOp _operator;

        public ExpressionOp Operator
        {
            get { return _operator; }
        }

        public OpExpressionNode(ExpressionOp op)
        {
            _operator = op;
        }

        public override string ToString()
        {
            return "[Op: " + _operator.ToString() + "]";
        }
    }

    public class LiteralExpressionNode : ExpressionNode
    {
        string _literal;

        public string Literal
        {
            get { return _literal; }
        }

        public LiteralExpressionNode(string literal)
        {
            _literal = literal;
        }

        public override string ToString()
        {
            return "[Literal: " + _literal + "]";
        }
    }


    public class SearchExpressionParser
    {
        /// <summary>
        /// Keys are lowercase; tokens are lowercased before lookup.
        /// </summary>
        static Dictionary<string, ExpressionOp> _operatorDict;
        /// <summary>
        /// Inserted between two literals, or a literal and a following not, that have no operator
        /// between them.
        /// </summary>
        ExpressionOp _defaultOp = ExpressionOp.Or;

        public ExpressionOp DefaultOperator
        {
            get { return _defaultOp; }
            set { _defaultOp = value; }
        }

        static SearchExpressionParser()
        {
            _operatorDict = new Dictionary<string, ExpressionOp>();
            _operatorDict.Add("or", ExpressionOp.Or);
            _operatorDict.Add("and", ExpressionOp.And);
            _operatorDict.Add("not", ExpressionOp.Not);
        }

        public ExpressionNode Parse(string expression)
        {
            // Quote characters are gone after splitting, so a quoted word such as "or" is still
            // classified as an operator.
            string[] tokens = SplitExpression(expression);
            List<ExpressionNode> classifiedNodes = ClassifyTokens(tokens);
            List<ExpressionNode> normalizedNodes = NormalizeExpression(classifiedNodes);
            ExpressionNode node = BuildExpressionTreeRec(normalizedNodes);

            return node;
        }

        // Splits expression by space while keeping together expressions enclosed in quotation marks
        string[] SplitExpression(string expression)
        {
            List<string> tokens = new List<string>();

            int start = 0;
            int i = 0;
            bool quoting = false;

            // A quote toggles quoting mode and a space outside quotes ends the current token; for
            // example, say "hello world" now yields say, hello world and now.
            for (i = 0; i < expression.Length; ++i)
            {
                if (expression[i] == '"')
                {
                    quoting = !quoting;
                }
                else if( ' ' == expression[i] && !quoting)
                {
                    // Skips empty tokens, so runs of spaces produce nothing.
                    if (i > start)
                    {
                        string t = expression.Substring(start, i - start);
                        // Quotes are removed anywhere in the token, so a"b c"d becomes the single
                        // token ab cd.
                        tokens.Add(t.Replace("\"", ""));
                    }
                    start = i + 1;
                }
            }
            // Flushes the final token; an unclosed quote leaves the rest of the string as one
            // token.
            if (i > start)
            {
                string t = expression.Substring(start, i - start);
                tokens.Add(t.Replace("\"", ""));
            }
            return tokens.ToArray();
        }

        /// <summary>
        /// Splits the list at every occurrence of the chosen operator, so a or b or c yields one Or
        /// node with three children. Each segment is built recursively; an operator at the start or
        /// two in a row leaves an empty segment, which throws.
        /// </summary>
        public ExpressionNode BuildExpressionTreeRec(List<ExpressionNode> expression)
        {
            ExpressionNode special = CheckTerminalConditions(expression);
            if (null != special)
            {
                return special;
            }

            // The unary not is never chosen here; it is only handled by the two-node terminal
            // case.
            ExpressionOp lowestOp = FindLowestOperator(expression);
            OpExpressionNode opNode = new OpExpressionNode(lowestOp);

            List<ExpressionNode> left = new List<ExpressionNode>();
            foreach (ExpressionNode n in expression)
            {
                OpExpressionNode opn = n as OpExpressionNode;

                if (null != opn && opn.Operator == lowestOp)
                {
                    opNode.Children.Add(BuildExpressionTreeRec(left));
                    left.Clear();
                }
                else
                {
                    left.Add(n);
                }
            }

            if (left.Count > 0)
            {
                opNode.Children.Add(BuildExpressionTreeRec(left));
            }

            return opNode;
        }

        /// <summary>
        /// Compares ExpressionOp values numerically and keeps the smallest among binary operators,
        /// so that operator binds loosest and becomes the root of this level.
        /// </summary>
        ExpressionOp FindLowestOperator(List<ExpressionNode> expression)
        {
            ExpressionOp lowestOp = ExpressionOp.None;
            foreach (ExpressionNode n in expression)
            {
                OpExpressionNode opn = n as OpExpressionNode;
                bool binary = null != opn && !IsUnary(opn);
                if (binary)
                {
                    if (ExpressionOp.None == lowestOp || lowestOp > opn.Operator)
                    {
                        lowestOp = opn.Operator;
                    }
                }
            }

            // A list of several nodes with no binary operator, such as two literals in a row that
            // reached here, cannot be split.
            if (ExpressionOp.None == lowestOp)
            {
                throw new ExpressionParserException(expression);
            }

            return lowestOp;
        }

        /// <summary>
        /// Returns a finished node for the base cases, throws for invalid short lists, and returns
        /// null to tell the caller to keep splitting.
        /// </summary>
        ExpressionNode CheckTerminalConditions(List<ExpressionNode> expression)
        {
            if (expression.Count == 0)
            {
                throw new ExpressionParserException(expression);
            }
            else if (expression.Count == 1)
            {
                if (expression[0] is LiteralExpressionNode)
                {
                    return expression[0];
                }
                else
                {
                    throw new ExpressionParserException(expression);
                }
            }
            else if (expression.Count == 2)
            {
                OpExpressionNode opNode = expression[0] as OpExpressionNode;
                LiteralExpressionNode literalNode = expression[1] as LiteralExpressionNode;

                // Only not followed by a literal is valid; the not node takes the literal as its
                // single child.
                if ( (null != opNode && IsUnary(opNode)) && (null != literalNode ) )
                {
                    opNode.Children.Add(literalNode);
                    return opNode;
                }
                else
                {
                    throw new ExpressionParserException(expression);
                }
            }
            return null;
        }

        bool IsUnary(OpExpressionNode opNode)
        {
            return opNode.Operator == ExpressionOp.Not;
        }

        /// <summary>
        /// Literals keep their original case; only the lookup uses the lowercased form.
        /// </summary>
        List<ExpressionNode> ClassifyTokens(string[] tokens)
        {
            List<ExpressionNode> nodes = new List<ExpressionNode>();

            foreach (string t in tokens)
            {
                string lowerCase = t.ToLowerInvariant();
                ExpressionNode node = null;
                ExpressionOp op = ExpressionOp.None;

                if (_operatorDict.TryGetValue(lowerCase, out op))
                {
                    node = new OpExpressionNode(op);
                }
                else
                {
                    node = new LiteralExpressionNode(t);
                }
                nodes.Add(node);
            }
            return nodes;
        }

        /// <summary>
        /// First pass: cat dog becomes cat, default, dog, and cat not dog becomes cat, default,
        /// not, dog. A binary operator clears the flag so nothing is inserted after it.
        /// </summary>
        List<ExpressionNode> NormalizeExpression(List<ExpressionNode> expression)
        {
            List<ExpressionNode> normalized = new List<ExpressionNode>();

            bool lastTokenWasLiteral = false;

            foreach (ExpressionNode node in expression)
            {
                OpExpressionNode opNode = node as OpExpressionNode;

                bool opUnary = null != opNode && IsUnary(opNode );
                bool opNotUnary = null != opNode && !IsUnary(opNode);
                bool literal = node is LiteralExpressionNode;

                if (opNotUnary)
                {
                    lastTokenWasLiteral = false;
                }

                if ((opUnary || literal) && lastTokenWasLiteral)
                {
                    normalized.Add(new OpExpressionNode(_defaultOp));
                    lastTokenWasLiteral = false;
                }

                if( literal)
                {
                    lastTokenWasLiteral = true;
                }

                normalized.Add(node);
            }


            // Second pass, walking backwards, removes each adjacent pair of nots. For not not not
            // a, the pair at indexes 1 and 2 is removed, leaving not a.
            for (int i = normalized.Count - 2; i >= 0; --i)
            {
                OpExpressionNode thisNode = normalized[i] as OpExpressionNode;
                OpExpressionNode nextNode = normalized[i + 1] as OpExpressionNode;

                if (null != thisNode && thisNode.Operator == ExpressionOp.Not
                 && null != nextNode && nextNode.Operator == ExpressionOp.Not)
                {
                    normalized.RemoveAt(i);
                    normalized.RemoveAt(i);
                    // Keeps i inside the shortened list after two removals.
                    i = Math.Min(i, normalized.Count - 1);
                }
            }

            return normalized;
        }
    }
}
