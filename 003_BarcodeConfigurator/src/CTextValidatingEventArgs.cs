/*
 * Carries the text being validated and a Cancel flag handlers may set; ValidatingText cannot
 * change after construction.
 */
using System;

namespace BarcodeConfigurator
{
    public class CTextValidatingEventArgs : EventArgs
    {
        public readonly String ValidatingText;
        public Boolean Cancel;

        public CTextValidatingEventArgs(string validatingText, bool cancel)
        {
            this.ValidatingText = validatingText;
            this.Cancel = cancel;
        }
    }
}
