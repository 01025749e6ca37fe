using System;
using System.Reflection;

namespace NordaZa.DynamicAssembly
{
    public class AssemblyLoader
    {
        public Assembly LoadAssembly(string assemblyDirectory, string assemblyFilename)
        {
            return AppDomain.CurrentDomain.Load(assemblyFilename);
        }
    }
}
