/*
 * Tags a class with a namespace URI, set by the constructor and read back through NamespaceUri.
 */
using System;

namespace XSLTConvertor.Extension
{
    [AttributeUsage(AttributeTargets.Class)]
    [Serializable]
    public class ExtensionAttribute : Attribute
    {
        /// <summary>
        /// Internal, so code in the same assembly can change it after construction.
        /// </summary>
        internal string namespaceUri;

        public ExtensionAttribute(string uri)
        {
            namespaceUri = uri;
        }

        public string NamespaceUri
        {
            get { return namespaceUri; }
        }
    }
}
