/*
 * Gives the shared enum type converter base a fixed "EEnum_" prefix and the barcode configuration
 * localizer's resource manager; how the two are combined is left to the base class.
 */
using BarcodeConfigurator.Localization;
using SimpleCoverSheetShared.TypeConverters;
using System;
using System.Resources;

namespace BarcodeConfigurator.BarcodeEnumerations
{
    public class EnumTypeConverter : EnumTypeConverterBase
    {
        public EnumTypeConverter(Type type)
            : base(type)
        {
        }

        protected override string Prefix
        {
            get
            {
                return @"EEnum_";
            }
        }

        protected override ResourceManager ResourceManager
        {
            get { return CBarcodeConfigurationLocalizer.ResourceManager; }
        }
    }
}
