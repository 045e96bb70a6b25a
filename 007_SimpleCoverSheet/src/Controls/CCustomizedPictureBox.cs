/*
 * Wraps a WinForms PictureBox, docked to fill, in a custom user control. The control exposes the
 * inner box's image and layout settings as its own designer properties. Binary serialization is
 * custom: GetObjectData gathers every property that is not XmlIgnore and not Browsable(false) into
 * parallel key and value arrays. The deserialization constructor only stores the
 * SerializationInfo. OnDeserialization later reads the arrays back and sets each value by name
 * through TypeDescriptor. When the inner box resizes itself, the outer control copies its size.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.Serialization;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;
using System.Drawing.Design;
using System.Drawing.Drawing2D;

using SimpleCoversheet.Controls.PropertyDescriptors;

using SimpleCoversheet.Controls.Design;

using SimpleCoversheet.Controls.Utils;

namespace SimpleCoversheet.Controls
{
    #region Class CCusomizedPictureBox

    /// <summary>
    /// PictureBox with some additional features.
    /// </summary>
    [Serializable]
    [ToolboxBitmap(typeof(PictureBox)), ToolboxItem(true)]
    [CDisplayName("Picture box")]
    public class CCustomizedPictureBox : CCustomizedUserControl, INotifyPropertyChanged, ISerializable, IDeserializationCallback
    {
        #region Fields

        /// <summary>
        /// Holds the data from the deserialization constructor until OnDeserialization reads it. It
        /// stays null for instances built with the parameterless constructor.
        /// </summary>
        private SerializationInfo m_siSerializationInfo = null;

        #endregion

        #region Construction

        public CCustomizedPictureBox()
            : base()
        {
            InitializeComponent();

            this.AutoSize = false;
        }

        /// <summary>
        /// Chains to this() so the inner PictureBox exists before OnDeserialization pushes property
        /// values into it. Values are not applied here, because the formatter calls
        /// OnDeserialization only after the whole object graph is complete.
        /// </summary>
        public CCustomizedPictureBox(SerializationInfo si, StreamingContext context)
            : this()
        {
            m_siSerializationInfo = si;
        }

        #endregion // End of Constructing - Finalizing

        #region Methods

        #region Private

        void IDeserializationCallback.OnDeserialization(object sender)
        {
            PropertyDescriptorCollection cPropsCollection = TypeDescriptor.GetProperties(this);

            // These three names must match the ones GetObjectData writes. keys[i] pairs with
            // values[i]. For example, a count of 3 reads indices 0 to 2 of both arrays.
            int iItemsCount = m_siSerializationInfo.GetInt32("PictureBox_ItemsCount");
            object[] oaKeys = (object[])m_siSerializationInfo.GetValue("PictureBox_Keys", typeof(object[]));
            object[] oaValues = (object[])m_siSerializationInfo.GetValue("PictureBox_Values", typeof(object[]));
            Hashtable cDeserializedProps = new Hashtable();

            for (int i = 0; i < iItemsCount; i++)
            {
                cDeserializedProps.Add(oaKeys[i], oaValues[i]);
            }

            if (cDeserializedProps.Count> 0 & cDeserializedProps != null)
            {
                foreach (DictionaryEntry eNode in cDeserializedProps)
                {
                    string sPropName = eNode.Key as string;
                    object oValue = eNode.Value;


                    if (string.IsNullOrEmpty(sPropName))
                    {
                        // A key that is not a non-empty string means the stream did not come from
                        // GetObjectData, so deserialization is aborted.
                        throw new SerializationException("CouldNotGetPropertyNameToDeserialize");
                    }

                    // Case-sensitive lookup. Names that no longer match a property are skipped
                    // silently, not treated as errors.
                    PropertyDescriptor pdToSet = cPropsCollection.Find(sPropName, false);

                    if (pdToSet != null)
                    {
                        // Goes through the descriptor, so wrapper properties such as Image or
                        // SizeMode run their setters and forward the value to the inner box.
                        pdToSet.SetValue(this, oValue);
                    }

                }
            }
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            PropertyDescriptorCollection cPropsCollection = TypeDescriptor.GetProperties(this);

            XmlIgnoreAttribute ignore = new XmlIgnoreAttribute();
            BrowsableAttribute browsable = new BrowsableAttribute(true);

            Hashtable htKVP = new Hashtable();

            foreach (PropertyDescriptor pdProp in cPropsCollection)
            {
                // Skips properties marked Browsable(false), such as AutoSize and PictureBox, so
                // only designer-visible state is written.
                if (!pdProp.Attributes.Contains(ignore) && pdProp.Attributes.Contains(browsable))
                {
                    object oValue = pdProp.GetValue(this);

                    htKVP.Add(pdProp.Name, pdProp.GetValue(this));
                }

            }

            object[] keys = new object[htKVP.Count];
            object[] values = new object[htKVP.Count];

            int j = 0;

            // Keys and values are filled in one pass over the same table, so index j of each array
            // refers to the same property.
            foreach (DictionaryEntry kvp in htKVP)
            {
                keys[j] = kvp.Key;
                values[j] = kvp.Value;
                j++;
            }

            info.AddValue("PictureBox_ItemsCount", htKVP.Count);
            info.AddValue("PictureBox_Keys", keys);
            info.AddValue("PictureBox_Values", values);


        }



        private void m_pbPictureBox_Resize(object sender, System.EventArgs e)
        {
            FitControl();
        }

        /// <summary>
        /// Copies the inner box's size onto this control, so the wrapper follows when the picture
        /// box changes its own size, for example in AutoSize mode.
        /// </summary>
        private void FitControl()
        {
            this.Size = m_pbPictureBox.Size;
        }


        #endregion // End of Private methods

        #endregion // End of Methods
        #region Propertyes

        /// <summary>
        /// Hidden from the property grid, so GetObjectData leaves it out. Its value after
        /// deserialization comes from the constructor or from the SizeMode setter.
        /// </summary>
        [Browsable(false)]
        public override bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }
            set
            {
                base.AutoSize = value;
            }
        }

        /// <summary>
        /// Gives direct access to the inner control. Browsable(false) keeps it out of the
        /// serialized property set.
        /// </summary>
        [Browsable(false)]
        public PictureBox PictureBox
        {
            get
            {
                return m_pbPictureBox;
            }
        }


        /// <summary>
        /// This property and the Appearance properties after it keep no state of their own: each
        /// one reads and writes the inner PictureBox. They are browsable and not XmlIgnore, so
        /// GetObjectData serializes them.
        /// </summary>
        [Category("Appearance")]
        public Image BackgroundImage
        {
            get
            {
                return m_pbPictureBox.BackgroundImage;
            }
            set
            {
                m_pbPictureBox.BackgroundImage = value;
            }

        }

        [Category("Appearance")]
        public ImageLayout BackgroundImageLayout
        {
            get
            {
                return m_pbPictureBox.BackgroundImageLayout;
            }
            set
            {
                m_pbPictureBox.BackgroundImageLayout = value;
            }
        }

        [Category("Appearance")]
        public BorderStyle BorderStyle
        {
            get
            {
                return m_pbPictureBox.BorderStyle;
            }
            set
            {
                m_pbPictureBox.BorderStyle = value;
            }
        }
        
        [Category("Appearance")]
        public Image Image
        {
            get
            {
                return m_pbPictureBox.Image;
            }
            set
            {
                m_pbPictureBox.Image = value;
            }
        }

        [Category("Appearance")]
        public Image ErrorImage
        {
            get
            {
                return m_pbPictureBox.ErrorImage;
            }
            set
            {
                m_pbPictureBox.ErrorImage = value;
            }
        }

        [Category("Appearance")]
        public string ImageLocation
        {
            get
            {
                return m_pbPictureBox.ImageLocation;
            }
            set
            {
                m_pbPictureBox.ImageLocation = value;
            }
        }

        [Category("Appearance")]
        public Image InitialImage
        {
            get
            {
                return m_pbPictureBox.InitialImage;
            }
            set
            {
                m_pbPictureBox.InitialImage = value;
            }
        }


        [Category("Layout")]
        public PictureBoxSizeMode SizeMode
        {
            get
            {
                return m_pbPictureBox.SizeMode;
            }
            set
            {
                // Setting the current mode again does nothing, so AutoSize is not turned on a
                // second time.
                if (m_pbPictureBox.SizeMode != value)
                {
                    m_pbPictureBox.SizeMode = value;
                    // Switching into AutoSize mode also turns on the wrapper's AutoSize. Leaving
                    // that mode does not clear it, so AutoSize stays true.
                    if (m_pbPictureBox.SizeMode == PictureBoxSizeMode.AutoSize)
                        this.AutoSize = true;
                }
            }
        }

        #endregion // End of Properties

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Component Designer generated code

        private IContainer components;
        private PictureBox m_pbPictureBox;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit Dispose, not when called from a
            // finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CCustomizedPictureBox));
            this.m_pbPictureBox = new PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.m_pbPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // m_pbPictureBox
            // 
            this.m_pbPictureBox.Dock = DockStyle.Fill;
            this.m_pbPictureBox.Location = new System.Drawing.Point(0, 0);
            this.m_pbPictureBox.Name = "m_pbPictureBox";
            this.m_pbPictureBox.Size = new System.Drawing.Size(150, 150);
            this.m_pbPictureBox.TabIndex = 0;
            this.m_pbPictureBox.TabStop = false;
            this.m_pbPictureBox.Resize += new System.EventHandler(this.m_pbPictureBox_Resize);
            // 
            // CCustomizedPictureBox
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.Controls.Add(this.m_pbPictureBox);
            ((System.ComponentModel.ISupportInitialize)(this.m_pbPictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

    }

    #endregion // Class CCusomizedPictureBox

}
