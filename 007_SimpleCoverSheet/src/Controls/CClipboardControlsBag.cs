/*
 * Builds a snapshot of a collection of controls as XML strings: the constructor serializes each
 * element with an XmlSerializer made for that element's runtime type and keeps the texts in one
 * array. The only other member reports how many were stored.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Xml.Serialization;

namespace SimpleCoversheet.Controls
{
    [Serializable]
    public sealed class CClipboardControlsBag
    {
        #region Fields

        /// <summary>
        /// One XML document per control, in the collection's enumeration order. Set only by the
        /// constructor and never null afterwards.
        /// </summary>
        private string[] m_saControlsSerialized;

        #endregion // Fields

        #region Properties

        public int ControlsInABag
        {
            get
            {
                return this.m_saControlsSerialized.Length;
            }
        }

        #endregion // Properties

        #region Construction

        /// <summary>
        /// A null collection throws as soon as the foreach starts. An empty collection gives an
        /// empty array, so ControlsInABag returns 0.
        /// </summary>
        public CClipboardControlsBag(ICollection controls)
        {
            List<string> lControlsSerialized = new List<string>();

            foreach (object oControl in controls)
            {
                StringWriter sw = new StringWriter(new StringBuilder(1000));
                try
                {
                    // Uses the runtime type and not the static type, so each derived control
                    // writes its own public properties. A type XmlSerializer cannot handle throws
                    // here, and no bag is created.
                    XmlSerializer xs = new XmlSerializer(oControl.GetType());

                    xs.Serialize(sw, oControl);

                    lControlsSerialized.Add(sw.GetStringBuilder().ToString());
                }
                finally
                {
                    // Runs on the error path too, so the writer is closed even when Serialize
                    // throws.
                    sw.Close();
                }
            }

            m_saControlsSerialized = lControlsSerialized.ToArray();
        }

        #endregion // Construction
    }
}
