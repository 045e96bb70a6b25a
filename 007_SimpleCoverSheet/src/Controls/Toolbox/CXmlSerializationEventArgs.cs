using System;
using System.Xml;

namespace SimpleCoversheet.Controls.Toolbox
{
	/// <summary>
	/// This class returns a reference to the object that is being serialized and the XmlNode that allows you
	/// to alter the serialization process easily.
	/// </summary>
	public class CXmlSerializationEventArgs : EventArgs
	{
		/// <summary>
		/// One flag backs both IsLoading and IsSaving, so exactly one of them is always true.
		/// </summary>
		private bool m_bIsLoading;
		private object m_oObject;
		private XmlNode m_xmlNode;

		/// <summary>
		/// This property returns whether the object is being loaded
		/// </summary>
		public bool IsLoading 
		{
			get
			{
				return m_bIsLoading;
			}
		}

		/// <summary>
		/// This property returns whether the object is being saved
		/// </summary>
		public bool IsSaving 
		{
			get
			{
				return !m_bIsLoading;
			}
		}

		/// <summary>
		/// This property returns a reference to the XmlNode that is describing this particular instance of
		/// the object being serialized.
		/// </summary>
		public XmlNode Node
		{
			// The node reference is fixed. Handlers change the node's contents in place.
			get
			{
				return m_xmlNode;
			}
		}

		/// <summary>
		/// This property returns a reference to the object that is being serialized
		/// </summary>
		public object Object
		{
			get
			{
				return m_oObject;
			}
			// Object is the only settable member, so a handler can substitute the instance. The
			// change is seen only by code that reads this property after the handlers have run.
			set
			{
				m_oObject = value;
			}
		}

		/// <summary>
		/// This constructor is used to initializes the CXmlSerializationEventArgs object.
		/// </summary>
		/// <param name="o">This is the object being serialized</param>
		/// <param name="node">This is the XmlNode being used to save/load information about the object being
		/// serialized</param>
		/// <param name="isLoading">True if the object is being loaded, false if it is being saved</param>
		public CXmlSerializationEventArgs(object o, XmlNode node, bool isLoading)
		{
			// No argument is checked, so a null object or node is passed through to handlers.
			m_oObject = o;
			m_xmlNode = node;
			m_bIsLoading = isLoading;
		}
	}
}
