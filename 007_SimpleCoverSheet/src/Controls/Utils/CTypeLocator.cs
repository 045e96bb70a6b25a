using System;
using System.Diagnostics;
using System.Reflection;
using System.Collections.Generic;

namespace SimpleCoversheet.Controls.Utils
{
    /// <summary>
    /// Utility class for type location
    /// </summary>
    public class CTypeLocator
    {
        /// <summary>
        /// Instance of CTypeLocator
        /// </summary>
        private static CTypeLocator m_ctlTypeLocator;

        /// <summary>
        /// Currently loaded assemblies
        /// </summary>
        private Dictionary<string, Assembly> m_lstLoadedAssemblies;

        /// <summary>
        /// Prevents creation of instances from outside
        /// </summary>
        private CTypeLocator()
        {
        }

        /// <summary>
        /// Gets single instance of CTypeLocator
        /// </summary>
        /// <returns>Returns single instance of CTypeLocator</returns>
        public static CTypeLocator GetInstance()
        {
            // The single instance is created on the first call and reused after that.
            return m_ctlTypeLocator ?? (m_ctlTypeLocator = new CTypeLocator());
        }

        /// <summary>
        /// Retrieves the type from currently loaded assemblies.
        /// </summary>
        /// <param name="className">Inpuat parameter - name of class</param>
        /// <param name="assemblyName">Input parameter - name of assembly</param>
        /// <returns>Returns found type</returns>
        public Type GetTypeFromLoadedAssembly(string className, string assemblyName)
        {
            // Stays null when no matching type is found, so callers must handle a null result.
            Type typeWithClassName = null;

            //First check, if assembly is loaded
            if (m_lstLoadedAssemblies == null)
            {
                // The assembly list is filled only once here. Assemblies loaded later are not seen
                // until RefreshAssembliesList is called.
                RefreshAssembliesList();
            }

            if (!string.IsNullOrEmpty(assemblyName))
            {
                //Try to find assembly in assemblies list
                Assembly currentAssembly;
                // Keys are full display names, such as "Name, Version=..., Culture=...,
                // PublicKeyToken=...". A short name therefore misses here and goes to
                // Assembly.Load.
                if (m_lstLoadedAssemblies.ContainsKey(assemblyName))
                {
                    currentAssembly = m_lstLoadedAssemblies[assemblyName];
                    // Returns null when the assembly does not contain the class.
                    typeWithClassName = currentAssembly.GetType(className);
                }
                else
                {
                    //Load assembly by Reflection
                    currentAssembly = Assembly.Load(assemblyName);
                    if (currentAssembly != null)
                    {
                        typeWithClassName = currentAssembly.GetType(className);

                        // Stored under the caller's name, so one assembly can end up under two
                        // keys: its display name and this name.
                        m_lstLoadedAssemblies.Add(assemblyName, currentAssembly);
                    }
                }	
            }
            else //Search class by linear
            {
                // Without an assembly name, every loaded assembly is searched.
                Type[] arrTypesWithClassName = GetTypesWithNameFromLoadedAssemblies(className);
                if (arrTypesWithClassName.Length != 0)
                {
                    // Takes the first match in dictionary order. Two types with the same short
                    // name in different namespaces make this choice ambiguous.
                    typeWithClassName = arrTypesWithClassName[0];
                }
            }

            return typeWithClassName;
        }

        /// <summary>
        /// Returns list of types with specified name from currently loaded assemblies.
        /// </summary>
        /// <param name="typeName">Input parameter - name of type. Could be full type name or name of type</param>
        /// <returns>Returns list of found types</returns>
        [DebuggerHidden]
        public Type[] GetTypesWithNameFromLoadedAssemblies(string typeName)
        {
            List<Type> lstTypesWithName = new List<Type>();

            //First check, if assembly is loaded
            if (m_lstLoadedAssemblies == null)
            {
                RefreshAssembliesList();
            }

            //Iterate through assemblies list and search type
            foreach (KeyValuePair<string, Assembly> assemblyKey in m_lstLoadedAssemblies)
            {
                // GetExportedTypes can throw for some assemblies, such as dynamic ones or ones
                // with missing dependencies. Those assemblies are skipped.
                try
                {
                    foreach (Type assemblyType in assemblyKey.Value.GetExportedTypes())
                    {
                        // Matches either the short or the namespace-qualified name.
                        if (assemblyType.Name == typeName || assemblyType.FullName == typeName)
                        {
                            lstTypesWithName.Add(assemblyType);
                        }
                    }
                }
                catch
                {
                    //nothing special
                }
            }
            return lstTypesWithName.ToArray();
        }

        /// <summary>
        /// Refreshes the list of current loaded assemblies
        /// </summary>
        public void RefreshAssembliesList()
        {
            // Replaces the cache, dropping assemblies added by GetTypeFromLoadedAssembly under
            // other names.
            m_lstLoadedAssemblies = new Dictionary<string, Assembly>();
            Assembly[] arrAssemblies = AppDomain.CurrentDomain.GetAssemblies();

            if (arrAssemblies != null)
            {
                //Add Current assemblies to the assemblies list
                for (int i = 0; i < arrAssemblies.Length; i++)
                {
                    string strKey = arrAssemblies[i].GetName().ToString();
                    // The same display name can appear twice if an assembly is loaded into several
                    // contexts. Only the first is kept.
                    if (!m_lstLoadedAssemblies.ContainsKey(strKey))
                    {
                        m_lstLoadedAssemblies.Add(strKey, arrAssemblies[i]);
                    }
                }
            }
        }
    }
}
