/*
 * Checks that the running program and a package tool executable match reference versions listed in
 * an XML file. The rootfolder constructor confirms the folder, bldChainVersions.xml and the tool
 * executable exist, throwing on the first missing one, then loads both reference versions through
 * InitRefVersions. VerifyVersions compares the tool's file version and the version reported by
 * Helper with those references and throws on the first mismatch. The parameterless constructor
 * leaves every path null, so VerifyVersions needs an instance built from a root folder.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.Diagnostics;

namespace RegParamCollect
{
    public class Versionchk
    {
        private string _regparamcollectRefversion;
        private string _oxpackagetoolRefversion;

        private string _bldChainVersionPath;
        private string _oxpeckerPackToolPath;

        public Versionchk()
        {

        }

        public Versionchk(string rootfolder)
        {
            if (!Directory.Exists(rootfolder) )
            {
                string msg = string.Format("Bad rootfolder: {0}", rootfolder);
                throw new Exception(msg);
            }
            _bldChainVersionPath = Path.Combine(rootfolder, "bldChainVersions.xml");

            if ( !File.Exists(_bldChainVersionPath)  )
            {
                string msg = string.Format("Bad bldChainVersions.xml: {0}", _bldChainVersionPath);
                throw new Exception(msg);
            }

            _oxpeckerPackToolPath = Path.Combine(rootfolder, "Oxpecker_Package_Tool.exe");
            if ( !File.Exists(_oxpeckerPackToolPath))
            {
                string msg = string.Format("File not found: {0}", _oxpeckerPackToolPath);
                throw new Exception(msg);
            }

            InitRefVersions();

        }

        public void VerifyVersions()
        {
            Helper helper = new Helper();

            // FileVersion comes from the executable's version resource and is compared as a
            // string, so it must match the reference text exactly, including its number of parts.
            FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(_oxpeckerPackToolPath);

            string stroxpTool = myFileVersionInfo.FileVersion;
            string strParamColl = helper.Version;
            if ( stroxpTool != _oxpackagetoolRefversion )
            {
                string msg = string.Format("Error: Oxpecker_Package_Tool.exe invalid version: {0}. Expected version: {1}", stroxpTool, _oxpackagetoolRefversion );
                throw new Exception(msg);
            }
            if ( strParamColl != _regparamcollectRefversion )
            {
                string msg = string.Format("Error: Reg_Param_Collect.exe invalid version: {0}. Expected version: {1}", strParamColl, _regparamcollectRefversion);
                throw new Exception(msg);
            }
        }

        /// <summary>
        /// Fills both references from XML entries whose ExeName matches, then throws if either is
        /// still "na".
        /// </summary>
        private void InitRefVersions()
        {
            _oxpackagetoolRefversion = "na";
            _regparamcollectRefversion = "na";

            // Opened outside the try; the finally block closes it whether deserialization succeeds
            // or fails.
            FileStream reader = new FileStream(_bldChainVersionPath, FileMode.Open, FileAccess.Read);
            XmlSerializer serializer = new XmlSerializer(typeof(BuildChainConfig));
            BuildChainConfig list = null;
            try
            {
                list = (BuildChainConfig)serializer.Deserialize(reader);
            }
            catch (Exception ex)
            {
                string errstr = string.Format("bad file : {0}", _bldChainVersionPath);
                Console.WriteLine(errstr);
                // The new exception keeps only the original message, not its type or stack trace.
                throw new Exception(ex.Message);
            }
            finally
            {
                reader.Close();
            }

            // If an ExeName appears more than once, the last entry's Version wins.
            foreach (VersionDef def in list.VersionDef)
            {
                switch (def.ExeName)
                {
                    case "RegParamCollect.exe":
                        _regparamcollectRefversion = def.Version;
                        break;
                    case "Oxpecker_Package_Tool.exe":
                        _oxpackagetoolRefversion = def.Version;
                        break;
                    default:
                        // do nothing
                        continue;
                }
            }
            // "na" doubles as the not-found marker, so an entry whose version text is literally na
            // also fails here.
            if  ( _regparamcollectRefversion == "na" || _oxpackagetoolRefversion == "na" )
            {
                string msg = string.Format("Error: unable to read reference versions from {0}", _bldChainVersionPath);
                throw new Exception(msg);
            }
        }

    }
}
