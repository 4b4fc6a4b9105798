/*
 * Collects source files by walking a directory tree recursively and keeping those whose extension
 * matches the chosen scan mode. The default mode keeps only .cpp files; the stubfn mode keeps .c
 * and .cpp files but skips one specific file name. ScanFiles resets the list and then recurses, so
 * CollectedFiles reflects only the latest scan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RegParamCollect
{
    public class FileCollect
    {
        private List<FileInfo> _collectedfiles;
        public enum FileScanCases { flscan_default, flscan_stubfn};
        private FileScanCases _flscancase;

        public FileCollect()
        {
            _collectedfiles = new List<FileInfo>();
            _flscancase = FileCollect.FileScanCases.flscan_default;
        }
        public FileCollect(FileScanCases flscancase = FileCollect.FileScanCases.flscan_default)
        {
            _collectedfiles = new List<FileInfo>();
            _flscancase = flscancase;
        }

        public void ScanFiles(string dir)
        {
            _collectedfiles.Clear();
            ScanFilesRecurse(dir);
        }

        private void ScanFilesRecurse(string dir)
        {
            try
            {
                // Files in a directory are added before its subdirectories are visited. Extension
                // checks are case-sensitive, so ".CPP" is not collected.
                foreach (var file in Directory.GetFiles(dir))
                {
                    var nf = new FileInfo(file);
                    if (_flscancase == FileScanCases.flscan_stubfn)
                    {
                        if (nf.Name == "dalveNia_usercfg.c")
                        {
                            continue;
                        }
                        if(nf.Extension == ".cpp" || nf.Extension == ".c")_collectedfiles.Add(new FileInfo(file));
                         continue;
                    }
                    if (_flscancase == FileScanCases.flscan_default)
                    {
                        if (nf.Extension == ".cpp") _collectedfiles.Add(new FileInfo(file));
                        continue;
                    }
                    var s = string.Format("Error: ScanFilesRecurse - bad FileScanCase: {0}", _flscancase.ToString());
                    throw new Exception(s);
                }
                foreach(var dirpath in Directory.GetDirectories(dir))
                {
                    // Tests the full path, so any subdirectory whose path contains "code_cache"
                    // anywhere is skipped along with everything beneath it.
                    if(dirpath.Contains("code_cache"))
                    {
                        continue;
                    }
                    ScanFilesRecurse(dirpath);
                }
            }
            catch (Exception e)
            {
                // Every recursion level wraps and rethrows, so an error deep in the tree gets this
                // prefix once for each level it passes through.
                var s = "Scan Files error : "+e.Message;
                throw new Exception(s);
            }
        }

        public List<FileInfo> CollectedFiles { get { return _collectedfiles; } }
    }
}
