// Stand-in for the Windows global assembly cache publisher,
// System.EnterpriseServices.Internal.Publish, which Mono leaves unimplemented. RegisterFilter
// compiles it in place of the framework's class when it is not built on Windows. Its cache is the
// folder "gac" beside the running program; a failure is reported on standard error, not thrown.
using System;
using System.IO;

namespace System.EnterpriseServices.Internal
{
    public class Publish
    {
        private static readonly string cache = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gac");

        public void GacInstall(string AssemblyPath)
        {
            try
            {
                Directory.CreateDirectory(cache);
                File.Copy(AssemblyPath, CachePath(AssemblyPath), true);
            }
            catch (IOException e)
            {
                Console.Error.WriteLine("GacInstall: " + e.Message);
            }
        }

        public void GacRemove(string AssemblyPath)
        {
            string file = CachePath(AssemblyPath);
            if (File.Exists(file))
                File.Delete(file);
            else
                Console.Error.WriteLine("GacRemove: \"" + file + "\" is not in the cache");
        }

        private static string CachePath(string assemblyPath)
        {
            return Path.Combine(cache, assemblyPath.Substring(assemblyPath.LastIndexOfAny(new char[] { '/', '\\' }) + 1));
        }
    }
}
