/*
 * Identifies an operator by three Guids, for engine, operator and UI, and compares by all three.
 * It converts to and from an XML element named ID with engineGUID, effectGUID and uiGUID
 * attributes. The XML property builds a new document, and passing that document's root element to
 * the XmlElement constructor restores the same id. The all-empty value is also the struct's
 * default; it serves as Empty and as the result for any element that does not match.
 */
using System;
using System.Xml;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// The friend operator Id structure
    /// </summary>
    [Serializable]
    public struct OperatorId
    {
        [NonSerialized]
        private static OperatorId _empty = new OperatorId(Guid.Empty, Guid.Empty, Guid.Empty);

        private Guid _Engine;
        private Guid _Operator;
        private Guid _UI;

        public OperatorId(Guid Engine, Guid Operator, Guid UI)
        {
            _Engine = Engine;
            _Operator = Operator;
            _UI = UI;
        }

        public OperatorId(XmlElement value)
        {
            // All four checks must pass. An element with another name, or one missing any of the
            // attributes, yields the empty id rather than a partial one.
            if (value.Name == OperatorIdXMLTags.ID_NodeName
                && value.HasAttribute(OperatorIdXMLTags.ID_EngineGuid)
                && value.HasAttribute(OperatorIdXMLTags.ID_EffectGuid)
                && value.HasAttribute(OperatorIdXMLTags.ID_UIGuid))
            {
                // Guid parsing throws FormatException on malformed attribute text; the check above
                // only proves that the attributes exist.
                _Engine = new Guid(value.GetAttribute(OperatorIdXMLTags.ID_EngineGuid));
                _Operator = new Guid(value.GetAttribute(OperatorIdXMLTags.ID_EffectGuid));
                _UI = new Guid(value.GetAttribute(OperatorIdXMLTags.ID_UIGuid));
            }
            else
            {
                _Engine = Guid.Empty;
                _Operator = Guid.Empty;
                _UI = Guid.Empty;

            }
        }

        public Guid Engine
        {
            get { return _Engine; }
        }

        public Guid Operator
        {
            get { return _Operator; }
        }

        public Guid UI
        {
            get { return _UI; }
        }

        public override bool Equals(Object obj)
        {
            // The type test comes first, so a boxed OperatorId is compared field by field and any
            // other object gives false.
            return obj is OperatorId && this == (OperatorId)obj;
        }

        public override int GetHashCode()
        {
            return _Engine.GetHashCode() ^ _Operator.GetHashCode() ^ _UI.GetHashCode();
        }


        public static bool operator ==(OperatorId x, OperatorId y)
        {
            return x._Engine == y._Engine && x._Operator == y._Operator && x._UI == y._UI;
        }

        public static bool operator !=(OperatorId x, OperatorId y)
        {
            return !(x == y);
        }

        static public OperatorId Empty
        {
            get { return _empty; }
        }

        public bool IsEmpty
        {
            get
            {
                // Also true for default(OperatorId), since unset Guid fields are Guid.Empty.
                return _Engine == Guid.Empty && _Operator == Guid.Empty && _UI == Guid.Empty;
            }
        }

        public XmlDocument XML
        {
            get
            {
                // A new document is built on each get, so changing one result does not affect
                // later ones.
                XmlDocument lDoc = new XmlDocument();
                XmlElement element = lDoc.CreateElement(OperatorIdXMLTags.ID_NodeName);
                element.SetAttribute(OperatorIdXMLTags.ID_EngineGuid, _Engine.ToString());
                element.SetAttribute(OperatorIdXMLTags.ID_EffectGuid, _Operator.ToString());
                element.SetAttribute(OperatorIdXMLTags.ID_UIGuid, _UI.ToString());
                lDoc.AppendChild(element);
                return lDoc;
            }
        }
    }

    #region Xml definition tags.

    static public class OperatorIdXMLTags
    {
        static public string ID_NodeName
        {
            get { return "ID"; }
        }

        static public string ID_EngineGuid
        {
            get { return "engineGUID"; }
        }

        static public string ID_EffectGuid
        {
            get { return "effectGUID"; }
        }

        static public string ID_UIGuid
        {
            get { return "uiGUID"; }
        }
    }

    #endregion
}
