/*
 * Repeatable assembly attribute whose single string argument is accepted and then discarded.
 */
using System;

namespace vc.cppcli.attributes.j
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    class CppInlineNamespaceAttribute : System.Attribute
    {
        public CppInlineNamespaceAttribute(string arg) { }
    }
}
