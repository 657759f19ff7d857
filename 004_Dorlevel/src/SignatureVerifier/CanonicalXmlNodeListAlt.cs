using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Text;

namespace SignatureVerifier
{
    internal class CanonicalXmlNodeListAlt : XmlNodeList, IList, ICollection, IEnumerable
    {
        /// <summary>
        /// Elements of the ICollection.
        /// </summary>
        public override int Count { get { return m_nodeArray.Count; } }

        /// <summary>
        /// Wether the ICollection is a fixed size, in our case, it is not.
        /// </summary>
        public bool IsFixedSize { get { return m_nodeArray.IsFixedSize; } }

        /// <summary>
        /// Whether the ICollection is read only.
        /// </summary>
        public bool IsReadOnly { get { return m_nodeArray.IsReadOnly; } }

        /// <summary>
        /// Whether the ICollection is synchronized.
        /// </summary>
        public bool IsSynchronized { get { return m_nodeArray.IsSynchronized; } }

        /// <summary>
        /// Access to the real collection object.
        /// </summary>
        public object SyncRoot { get { return m_nodeArray.SyncRoot; } }

        ////////////////////////////////////////////////////////
        /// Classe
        ////////////////////////////////////////////////////////

        private ArrayList m_nodeArray = new ArrayList();

        internal CanonicalXmlNodeListAlt() { }


        // Método Add requerit pel IList.
        public int Add(object value)
        {
            if (!(value is XmlNode))
                throw new ArgumentException("Type of input object is invalid.", "node");

            return m_nodeArray.Add(value);
        }

        /// <summary>
        /// Removes all the items from this list.
        /// </summary>
        public void Clear()
        {
            m_nodeArray.Clear();
        }

        /// <summary>
        /// Whether this list contains a specific item.
        /// </summary>
        /// <param name="value">Item to seek in the list.</param>
        /// <returns>Wether the item has been found in the list.</returns>
        public bool Contains(object value)
        {
            return m_nodeArray.Contains(value);
        }

        /// <summary>
        /// Copies the elements of the list to an Array, starting at a particular index.
        /// </summary>
        /// <param name="array">The item to copy the ArrayList into.</param>
        /// <param name="index">Starting index from which to start copying from the ArrayList.</param>
        public void CopyTo(Array array, int index)
        {
            m_nodeArray.CopyTo(array, index);
        }

        // Torna els bytes del contingut sencer que es canonitzara
        internal byte[] GetBytes()
        {
            StringBuilder sb = new StringBuilder();
            if (Count == 0)
                return null;

            XmlWriter xw = XmlWriter.Create(sb);
            this[0].OwnerDocument.Save(xw);
            return new UTF8Encoding(false).GetBytes(sb.ToString());
        }

        public override IEnumerator GetEnumerator()
        {
            return m_nodeArray.GetEnumerator();
        }

        /// <summary>
        /// Gets the index of an Object in the list.
        /// Useful for resort the elements to be canonicanlized.
        /// </summary>
        /// <param name="value">The item appeared in the list.</param>
        /// <returns>Index of the object in the list.</returns>
        public int IndexOf(object value)
        {
            return m_nodeArray.IndexOf(value);
        }

        /// <summary>
        /// Inserts the Object at the index in the list.
        /// Useful for readding resorted items.
        /// </summary>
        /// <param name="index">The index to insert.</param>
        /// <param name="value">The object appeared in the list.</param>
        public void Insert(int index, object value)
        {
            if (!(value is XmlNode))
                throw new ArgumentException("Type of input object is invalid.", "value");
            m_nodeArray.Insert(index, value);
        }

        /// <summary>
        /// Gets the element at the specified index of the list.
        /// </summary>
        public override XmlNode Item(int index)
        {
            return (XmlNode)m_nodeArray[index];
        }

        /// <summary>
        /// Removes the specified Object from the list.
        /// </summary>
        /// <param name="value">The Object appeared in the list.</param>
        public void Remove(object value)
        {
            m_nodeArray.Remove(value);
        }

        /// <summary>
        /// Removes the Object at the index of the list.
        /// </summary>
        /// <param name="index">The index to be removed.</param>
        public void RemoveAt(int index)
        {
            m_nodeArray.RemoveAt(index);
        }

        /// <summary>
        /// Indexer metod to retrieve a node within the list.
        /// </summary>
        object System.Collections.IList.this[int index] { get { return m_nodeArray[index]; } set { if (!(value is XmlNode)) throw new ArgumentException("Type of input object is invalid.", "value"); m_nodeArray[index] = value; } }
    }
}
