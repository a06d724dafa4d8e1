/*
 * Finds initial.txt in the entry assembly's folder and reads its initial action lines; Get returns
 * null when the file is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;

namespace ExperienceManager
{
    public class InitialState
    {
        string path = "/initial.txt";
        public InitialState()
        {
            // The CodeBase URI becomes a folder path, and "%20" is turned back into spaces because
            // AbsolutePath keeps escapes.
            var folder = new FileInfo(new Uri(Assembly.GetEntryAssembly().GetName().CodeBase).AbsolutePath).Directory.FullName.Replace("%20", " ");
            path = folder + path;
        }

        public List<string> Get()
        {
           // Both tests drop only empty lines; lines of only spaces are kept.
           if(File.Exists(path)) return File.ReadAllLines(path).Where(z => z!=string.Empty && z.Length>0).ToList();
           else return null;
        }
    }
}
