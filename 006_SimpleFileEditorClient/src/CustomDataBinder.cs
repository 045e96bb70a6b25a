/*
 * Resolves a serialized type by loading only the assembly's simple name, which is the text before
 * the first comma, and then looking the type up in that assembly. For example, "Lib,
 * Culture=neutral" loads "Lib". An assembly name with no comma yields null.
 */
using System;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

namespace Simple.FileEditor.Client
{
    public class CustomDataBinder : System.Runtime.Serialization.SerializationBinder
    {
        public override System.Type BindToType(string assemblyName, string typeName)
        {
            int coloned = assemblyName.IndexOf(",");
            if (coloned == -1)
            {
                return null;
            }

            Assembly ass = Assembly.Load(assemblyName.Substring(0, coloned));
            if (ass == null)
            {
                return null;
            }

            return ass.GetType(typeName);
        }
    }
}
