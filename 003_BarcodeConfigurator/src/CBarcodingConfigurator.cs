/*
 * Declares the shared contracts for barcode editor panels: delegates for property-change and
 * text-validation events, and interfaces for exchanging values through a name-to-value dictionary,
 * holding one result value and raising a property-changed event.
 */
using Neodynamic.WinControls.BarcodeProfessional;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Linq.Expressions;

namespace BarcodeConfigurator
{
    public delegate void CBarcodePropertyChangedEventHandler(object sender, CBarcodePropertyChangedEventArgs e);
    public delegate void CTextValidatingEventHandler(object sender, CTextValidatingEventArgs e);

    public interface IValuesHandler
    {
        void GetValues(Dictionary<string, object> propertiesCollection);
        void SetValues(Dictionary<string, object> propertiesCollection);    
    }

    public interface IValueProperty
    {
        object ResultValue { get; set; }
    }

    public interface IBarcodePropertyChanged
    {
        event CBarcodePropertyChangedEventHandler BarcodePropertyChanged;
    }    
}
