namespace AlbeLix.Helpers
{
    using System;
    using System.IO;

    public static class PathHelper
    {
        /// <summary>
        /// Moves the folder one level up independet from relative or absolute path.
        /// </summary>
        /// <param name="folder">The folder.</param>
        public static string NavigateFolderUp(string folder)
        {
            if(string.IsNullOrEmpty(folder))
            {
                return folder;
            }

            // Only the platform separator is looked for, so a path with only '/' is returned
            // unchanged.
            var separatorIndex = folder.LastIndexOf(Path.DirectorySeparatorChar);

            // Example: "a\b\c" gives "a\b"; a name with no separator is returned as is.
            return separatorIndex < 0 ? folder : folder.Substring(0, separatorIndex);
        }

        /// <summary>
        /// Navigates the folder up by a specific level.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="level">The level.</param>
        public static string NavigateFolderUpByLevel(string path, int level)
        {
            string folder = path;
            // GetDirectoryName returns null at a root, and passing that null on yields null again.
            for(var i=0;i<level;i++)
            {
                folder = Path.GetDirectoryName(folder);
            }  

            return folder;         
        }

        /// <summary>
        /// Gets the path to executable / dll and the arguments separately.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="programPath">The program path.</param>
        /// <param name="arguments">The arguments.</param>
        public static void GetPathAndArguments(string path, out string programPath, out string arguments)
        {
            // Both outputs are always set, to empty when the path is null or empty.
            programPath = string.Empty;
            arguments = string.Empty;

            if(!string.IsNullOrEmpty(path))
            {
                // Quotes are trimmed before spaces, so a value like ' "x.exe" ' keeps its quotes.
                string tmp = path.Trim('"');
                tmp = tmp.Trim(' ');

                // The first ".exe" wins, so a folder name containing ".exe" splits early.
                var index = tmp.IndexOf(".exe", StringComparison.InvariantCultureIgnoreCase);
                // A path that ends exactly in ".exe" has no arguments and goes to the else branch
                // as the whole program path.
                if(index > -1 && index + 4 != tmp.Length)
                {
                    programPath = tmp.Substring(0, index + 4);
                    arguments = tmp.Substring(index + 4);

                    arguments = arguments.Trim('"');
                    arguments = arguments.Trim(' ');


                    //fix for "rundll32.exe shell32.dll,Control_RunDLL C:\Users\...\firewall.cpl"
                    if(programPath.EndsWith("rundll32.exe", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string tmpArguments = arguments.Trim('"');
                        tmpArguments = tmpArguments.Trim(' ');

                        index = tmpArguments.IndexOf(".dll", StringComparison.InvariantCultureIgnoreCase);
                        if(index > -1 && index + 4 != tmpArguments.Length)
                        {
                            programPath = tmpArguments.Substring(0, index + 4);
                            arguments = tmpArguments.Substring(index + 4);

                            arguments = arguments.Trim('"');
                            arguments = arguments.Trim(' ');
                        }
                        else
                        {
                            // If there is no ".dll" followed by more text, all the arguments
                            // become the program path.
                            programPath = tmpArguments;
                            arguments = string.Empty;
                        }
                    }
                }
                else
                {
                    programPath = tmp;
                }                
            }
        }

        /// <summary>
        /// Gets a unique full file path.
        /// </summary>
        /// <param name="dir">The dir.</param>
        /// <param name="name">The name.</param>
        /// <param name="ext">The ext.</param>
        public static string GetUniqueFilePath(string dir, string name, string ext)
        {
            var path = Path.Combine(dir, name + ext);
            int counter = 1;
            
            // Tries "name (1)", "name (2)" and so on until a free name is found; a file created
            // between the check and use is not guarded against.
            while(File.Exists(path))
            {
                path = Path.Combine(dir, $"{name} ({counter++}){ext}");
            }

            return path;
        }
    }

}
