/*
 * Loads an assembly from the file found by joining a directory and a file name, through
 * Assembly.LoadFrom.
 */
using System;
using System.IO;
using System.Reflection;

namespace NordaZa.DynamicAssembly
{
    public class AssemblyLoader
    {
        public Assembly LoadAssembly(string assemblyDirectory, string assemblyFilename)
        {
            return Assembly.LoadFrom(Path.Combine(assemblyDirectory, assemblyFilename));
        }
    }
}
