// Stand-in for the product's logging and foundation library (PRIRETIA.ACE.LOG.Foundation),
// which can't be had here: only the members that PCKGHLP calls.
using System;
using System.IO;
using System.Reflection;

namespace PRIRETIA.ACE.LOG.Foundation.Private
{
    public static class Services
    {
        /// <summary>
        /// Loads name + extension from the application's base folder and returns a new instance
        /// of typeName; on any failure it logs (where logErrors is set) and returns null.
        /// </summary>
        public static object LoadAssembly(string name, string extension, string typeName, bool logErrors)
        {
            try
            {
                Assembly assembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + extension));
                object instance = assembly.CreateInstance(typeName);
                if (instance == null)
                {
                    throw new TypeLoadException("Type not found: " + typeName);
                }
                return instance;
            }
            catch (Exception exc)
            {
                if (logErrors)
                {
                    LogMessages.Exception(exc);
                }
                return null;
            }
        }
    }
}
