/*
 * Opens instance files from the game's data folder, each path once.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Syvara.Files
{
    public class FileManager
    {
        private string gameDataFolder;
        /// <summary>
        /// Keys are compared without regard to case, so two spellings of a path that differ only in
        /// case share one InstanceFile.
        /// </summary>
        private Dictionary<string, InstanceFile> files = new Dictionary<string, InstanceFile>(StringComparer.OrdinalIgnoreCase);

        public FileManager(string gameDataFolder)
        {
            this.gameDataFolder = gameDataFolder;
        }

        public string GameDataFolder
        {
            get { return this.gameDataFolder; }
        }

        public InstanceFile OpenFile(string path)
        {
            // Turning the path into a full path first lets relative and absolute spellings reach
            // the same cache entry. A file is parsed only on its first request, and if its
            // constructor throws, nothing is cached.
            path = Path.GetFullPath(path);
            InstanceFile file;

            if (!this.files.TryGetValue(path, out file))
            {
                file = new InstanceFile(this, path);
                this.files.Add(path, file);
            }

            return file;
        }
    }
}
