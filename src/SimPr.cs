/*
 * Generates a pair of C files for the GUI simulator build, a header and an implementation, from
 * parameter, attribute and rule data that the caller passes in. The constructor finds the
 * simulator include and source folders under a root folder, deletes any earlier output and opens
 * one StreamWriter per file. After that, each public method appends either a fixed block of C text
 * or a snippet for one parameter to one of the two writers. The caller runs generation by calling
 * the methods in the order the C text must appear, and loops over its own dictionaries for the
 * per-entry methods. Some constructs are opened by one method and closed by another, such as the
 * User_Config_t typedef, the permanent initializer and the GetAttributeQType switch, so the call
 * order matters; each postamble closes its writer, and that file takes no further writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Schema;

namespace RegParamCollect
{
    // --------------------------------------------
    public class SimPr
    {
        /// <summary>
        /// File name of the generated header. It is joined to the simulator include folder in the
        /// constructor, and the same name is hard-coded in the include line that usrcfgC_preamble
        /// writes, so changing it here alone leaves the C file including a header that is never
        /// produced.
        /// </summary>
        private const String _usercfgHName = "canopyAuto_usercfg.h";
        /// <summary>
        /// File name of the generated C source, placed in the simulator source folder that the
        /// constructor finds.
        /// </summary>
        private const String _usercfgCName = "canopyAuto_usercfg.c";

        /// <summary>
        /// Full output paths, computed once in the constructor and exposed read-only through
        /// AutousrcfgH_path and AutousrcfgC_path.
        /// </summary>
        private string _usercfgH_Path;
        private string _usercfgC_Path;
        
        /// <summary>
        /// One stream and one writer per generated file. Text is buffered in the writer and reaches
        /// disk only when that writer is flushed or closed.
        /// </summary>
        private FileStream _usercfgH_FS = null;
        private StreamWriter _usercfgH_SW = null;
        private FileStream _usercfgC_FS = null;
        private StreamWriter _usercfgC_SW = null;

        /// <summary>
        /// Set as the last step of the constructor, after both writers exist. An exception at any
        /// earlier step ends construction, so no instance with this flag still false is returned.
        /// </summary>
        private bool _valid = false;
        /// <summary>
        /// Used only by usrcfgC_writeQfuncSnip, to decide whether a parameter type counts as
        /// integer-valued.
        /// </summary>
        Helper h = new Helper();

        // --------------------------------------------
        // datastructure driven constructor
        public SimPr(string rootfolder)
        {

            // Find Folder for generating simulator files (clev)
            // --------------------------------------------
            string pr_root;
            // --------------------------------------------
            if ( Directory.Exists( Path.Combine(rootfolder, "TouchGFX")))
            {
                // The first candidate project folder wins whenever it exists. The alternative is
                // then never tried, even if the simulator subfolders below are missing; in that
                // case the folder checks that follow throw instead.
                pr_root = Path.Combine(rootfolder, "TouchGFX");
            }
            else
            {
                // The fallback folder is chosen without checking that it exists. If it is missing,
                // the checks below throw and their message names the combined path.
                pr_root = Path.Combine(rootfolder, "TouchGFX_Oxpecker");
            }

            // Target folders for the header and for the C source. Both must already exist, because
            // nothing here creates them.
            string simulator_H_Path;
            string simulator_C_Path;

            // --------------------------------------------
            {
                // Relative path of the header folder. Its gui/simulator tail matches the prefix of
                // the include lines written by usrcfgC_preamble, so the two must change together.
                string path2SR_sim = @"gui/include/gui/simulator";
                simulator_H_Path = Path.Combine(pr_root, path2SR_sim);
                // --------------------------------------------
                if (!Directory.Exists(simulator_H_Path))
                {
                    // The message carries the full path that was tested, so a failed run shows
                    // exactly which folder is missing.
                    string msg = string.Format("SimPr: folder not found : {0}",
                                                                                 simulator_H_Path);
                    throw new Exception(msg);
                }
            }
            {
                // Relative path of the C source folder, under the same project folder as the
                // header folder.
                string path2SR_sim = @"gui/src/simulator";
                simulator_C_Path = Path.Combine(pr_root, path2SR_sim);
                // --------------------------------------------
                if (!Directory.Exists(simulator_C_Path))
                {
                    string msg = string.Format("SimPr: folder not found: {0}",
                                                                                 simulator_C_Path);
                    throw new Exception(msg);
                }
            }


            // --------------------------------------------
            // --------------------------------------------

            // compute header filename - no exception checking required 
            //---------------------------------
            _usercfgH_Path = Path.Combine(simulator_H_Path, _usercfgHName);
            // Output from an earlier run is deleted before the new file is created, so each run
            // starts from an empty header rather than appending. If File.Delete fails,
            // construction stops before any writer is opened.
            if (File.Exists(_usercfgH_Path))
            {
                File.Delete(_usercfgH_Path);
            }

            // compute source filename - no exception checking required 
            //---------------------------------
            _usercfgC_Path = Path.Combine(simulator_C_Path, _usercfgCName);
            // The same removal for the C source. It also happens before either output file is
            // opened, so a failure here leaves no open streams behind.
            if (File.Exists(_usercfgC_Path))
            {
                File.Delete(_usercfgC_Path);
            }

            //---------------------------------
            _usercfgH_FS = new FileStream(_usercfgH_Path, FileMode.Create);
            // FileMode.Create creates the file or truncates an existing one. Failures such as a
            // missing folder or denied access surface as exceptions from the FileStream
            // constructor.
            if (_usercfgH_FS == null)
            {
                throw new Exception("SimPr : error in creating _usercfgH_fs");
            }
            // The writer owns the stream; the postamble methods flush and close both.
            _usercfgH_SW = new StreamWriter(_usercfgH_FS);
            if (_usercfgH_SW == null) { throw new Exception("SimPr : error in creating _usercfgH_sw"); }

            //---------------------------------
            _usercfgC_FS = new FileStream(_usercfgC_Path, FileMode.Create);
            // The C file is opened the same way as the header. From here on, both files stay open
            // until their postamble methods close them.
            if (_usercfgC_FS == null) {throw new Exception("SimPr : error in creating _usercfgC_fs"); }
            _usercfgC_SW = new StreamWriter(_usercfgC_FS);
            if (_usercfgC_SW == null) {throw new Exception("SimPr : error in creating _usercfgC_sw"); }

            // Reached only when both writers were created without an exception.
            _valid = true;
        }

        // --------------------------------------------
        public Boolean Valid
        {
            // True for every instance whose constructor completed, meaning both output files were
            // opened for writing.
            get { return _valid; }
        }
        // --------------------------------------------
        public string AutousrcfgH_path
        {
            // Path of the generated header. It stays available after usrcfgH_postamble has closed
            // the file.
            get { return _usercfgH_Path; }
        }
        // --------------------------------------------
        public string AutousrcfgC_path
        {
            // Path of the generated C source. It stays available after usrcfgC_postamble has
            // closed the file.
            get { return _usercfgC_Path; }
        }
        /// <summary>
        /// Writes one line to the header. Preamble text passes through unchanged, including its
        /// trailing padding spaces.
        /// </summary>
        private void usercfgH_preamble_line_write(string line)
        {
            _usercfgH_SW.WriteLine(line);
        }

        // Public typedef 
        // -----------------------------------------------
        public void usrcfgH_preamble(StaticRules sRules)
        {
            // Writes, in this order, the header comment, the include guard, the SIMULATOR guard
            // and the opening of an extern "C" block, so C++ simulator code can include the
            // header. usrcfgH_postamble closes these three in reverse order.
            usercfgH_preamble_line_write("/*                                                                                             ");
            usercfgH_preamble_line_write(" * Copyright (c) 2021 Example Devices Ltd. and/or its affiliates. All rights reserved          ");
            usercfgH_preamble_line_write(" */                                                                                            ");
            usercfgH_preamble_line_write("/*** Note This file is auto-generated  ***/                                                    ");
            usercfgH_preamble_line_write("                                                                                               ");
            usercfgH_preamble_line_write("#ifndef __CANOPYAUTOUSER_CFG_H                                                                 ");
            usercfgH_preamble_line_write("#define __CANOPYAUTOUSER_CFG_H                                                                 ");
            usercfgH_preamble_line_write("                                                                                               ");
            usercfgH_preamble_line_write("#ifdef SIMULATOR                                                                               ");
            usercfgH_preamble_line_write("                                                                                               ");
            usercfgH_preamble_line_write("#ifdef __cplusplus                                                                             ");
            // The C# escape \" emits a literal double quote, so the header receives extern "C" {
            // exactly.
            usercfgH_preamble_line_write(" extern \"C\" {                                                                                ");
            usercfgH_preamble_line_write("#endif                                                                                         ");
            usercfgH_preamble_line_write("                                                                                               ");
            usercfgH_preamble_line_write("#include \"user_cfg.h\"                                                                        ");
            usercfgH_preamble_line_write("                                                                                               ");
            usercfgH_preamble_line_write("/* Public typedef  */                                                                          ");

            // Takes the larger of the two maximum string lengths. For example, legacy 32 and
            // vendor 64 give 64. When both are equal the comparison is false and the vendor value
            // is written, which is the same number.
            usercfgH_preamble_line_write(string.Format("#define CONSOLIDATED_STR_MAX_SIZE   {0}  // Larger of all max string sizes",
                              (sRules.MaxLegacyParamStrLen > sRules.MaxVendorParamStrLen) ? sRules.MaxLegacyParamStrLen : sRules.MaxVendorParamStrLen));

            // Every size and count except the two fixed ones below comes from sRules, so the
            // header must be regenerated whenever those rules change.
            usercfgH_preamble_line_write(string.Format("#define USER_STR_MAX_SIZE           {0}  // Legacy param max string size", sRules.MaxLegacyParamStrLen));
            
            usercfgH_preamble_line_write(string.Format("#define ZVENDOR_STR_MAX_SIZE        {0}  // Vendor param max string size", sRules.MaxVendorParamStrLen));
            usercfgH_preamble_line_write(string.Format("#define ZVENDOR_STR_MAX_COUNT       {0}", sRules.MaxVendorParamStrCount));

            usercfgH_preamble_line_write(string.Format("#define ZVENDOR_INT_MAX_COUNT       {0}", sRules.MaxVendorParamIntCount));
            
            usercfgH_preamble_line_write(string.Format("#define ZVENDOR_WORD_MAX_COUNT      {0}", sRules.MaxVendorParamWordCount));
            // The word and double-word sizes are fixed literals, not taken from sRules.
            // string.Format with no arguments returns the text unchanged here because it contains
            // no braces.
            usercfgH_preamble_line_write(string.Format("#define ZVENDOR_WORD_MAX_SIZE        2"));
            
            usercfgH_preamble_line_write(string.Format("#define ZVENDOR_DWORD_MAX_COUNT     {0}", sRules.MaxVendorParamDWordCount));
            usercfgH_preamble_line_write(string.Format("#define ZVENDOR_DWORD_MAX_SIZE       4"));

            // Function_Key_t reserves USER_STR_MAX_SIZE + 1 chars, so a string of the maximum
            // length still has room for the terminating NUL that the generated string set
            // functions write.
            usercfgH_preamble_line_write("typedef struct                                                                                 ");
            usercfgH_preamble_line_write("{                                                                                              ");
            usercfgH_preamble_line_write("   uint8_t setting;                                                                            ");
            usercfgH_preamble_line_write("   char    string[USER_STR_MAX_SIZE + 1];                                                      ");
            usercfgH_preamble_line_write("} Function_Key_t;                                                                              ");
            usercfgH_preamble_line_write("                                                                                               ");
            usercfgH_preamble_line_write("                                                                                               ");
            // Quantity_Timeout_t and Delimiter_t pair a setting with a user-defined value.
            // usrcfgC_write_permstart initialises both members of each instance.
            usercfgH_preamble_line_write("typedef struct                                                                                 ");
            usercfgH_preamble_line_write("{                                                                                              ");
            usercfgH_preamble_line_write("   uint8_t setting;                                                                            ");
            usercfgH_preamble_line_write("   uint8_t user_define;                                                                        ");
            usercfgH_preamble_line_write("} Quantity_Timeout_t;                                                                          ");
            usercfgH_preamble_line_write("                                                                                               ");
            usercfgH_preamble_line_write("typedef struct                                                                                 ");
            usercfgH_preamble_line_write("{                                                                                              ");
            usercfgH_preamble_line_write("   uint8_t setting;                                                                            ");
            usercfgH_preamble_line_write("   char    user_define;                                                                        ");
            usercfgH_preamble_line_write("} Delimiter_t;                                                                                 ");
            usercfgH_preamble_line_write("                                                                                               ");
            // Opens the User_Config_t typedef and writes its fixed leading fields. The struct is
            // left open so more fields can be appended with usrcfgH_write before
            // usrcfgH_termUserConfig closes it.
            usercfgH_preamble_line_write("typedef struct                                                                                 ");
            usercfgH_preamble_line_write("{                                                                                              ");
            usercfgH_preamble_line_write("   uint8_t display_timeout;                                                                    ");
            // The array length 20 must match the initializer list in usrcfgC_write_permstart,
            // which writes exactly 20 function key entries.
            usercfgH_preamble_line_write("   Function_Key_t function_key[20];                                                            ");
            usercfgH_preamble_line_write("   uint8_t manual_barcode_entry;                                                               ");
            usercfgH_preamble_line_write("   uint8_t manual_quantity_entry;                                                              ");
            usercfgH_preamble_line_write("   uint8_t auto_display_brightness;                                                            ");
            usercfgH_preamble_line_write("   uint8_t keypad_backlight;                                                                   ");
            usercfgH_preamble_line_write("   uint8_t home_key_launch;                                                                    ");
            usercfgH_preamble_line_write("   uint8_t display_on_charge;                                                                  ");
            usercfgH_preamble_line_write("                                                                                               ");
            usercfgH_preamble_line_write("   uint8_t qty_manual_barcode_entry;                                                           ");
            usercfgH_preamble_line_write("   uint8_t qty_manual_quantity_entry;                                                          ");
            usercfgH_preamble_line_write("   Quantity_Timeout_t quantity_timeout;                                                        ");
            usercfgH_preamble_line_write("                                                                                               ");
            usercfgH_preamble_line_write("   uint8_t loc_manual_barcode_entry;                                                           ");
            usercfgH_preamble_line_write("   uint8_t loc_manual_quantity_entry;                                                          ");
            usercfgH_preamble_line_write("   Delimiter_t loc_delimiter;                                                                  ");
            usercfgH_preamble_line_write("                                                                                               ");
            usercfgH_preamble_line_write("   uint8_t invt_manual_barcode_entry;                                                          ");
            usercfgH_preamble_line_write("   uint8_t invt_manual_quantity_entry;                                                         ");
            usercfgH_preamble_line_write("   Delimiter_t invt_delimiter;                                                                 ");
            usercfgH_preamble_line_write("                                                                                               ");
            usercfgH_preamble_line_write("   uint8_t invt_store;                                                                         ");
            usercfgH_preamble_line_write("   uint8_t live_capture;                                                                       ");
            usercfgH_preamble_line_write("                                                                                               ");
        }
        /// <summary>
        /// Closes and names the struct opened by usrcfgH_preamble. Calling it before the preamble,
        /// or calling it twice, produces a header that does not compile.
        /// </summary>
        public void usrcfgH_termUserConfig()
        {
            _usercfgH_SW.WriteLine("} User_Config_t;                                                                                     ");
        }

        /// <summary>
        /// Appends caller-supplied text to the header verbatim, with no checks. Its meaning depends
        /// on where it falls in the call sequence, for example inside the open User_Config_t
        /// struct.
        /// </summary>
        public void usrcfgH_write(string line)
        {
            _usercfgH_SW.WriteLine(line);
        }

        // -----------------------------------------------
        public void usrcfgH_StartCallbackdefines()
        {
            // Heading comment for the prototypes written by usrcfgH_Callbackdefine.
            _usercfgH_SW.WriteLine("/****************************************************************************************/           ");
            _usercfgH_SW.WriteLine("/** callback definitions **/                                          ");
        }

        // -----------------------------------------------
        public void usrcfgH_Callbackdefine(KeyValuePair<string, ParamContext> kv)
        {
            // Declares four functions for one parameter: the set and get callbacks and the set and
            // get stubs. Set functions take the value, get functions take a pointer to receive it.
            // Names and signatures must match the definitions that usrcfgC_writecallbackroutine
            // and usrcfgC_writeGetFunction write into the C file.
            _usercfgH_SW.WriteLine("void " + kv.Value.csetcallback + "(uint32_t value);");
            _usercfgH_SW.WriteLine("void " + kv.Value.cgetcallback + "(uint32_t* value);");
            _usercfgH_SW.WriteLine("void " + kv.Value.SetStubFunctionName + "(uint32_t value); ");
            _usercfgH_SW.WriteLine("void " + kv.Value.GetStubFunctionName + "(uint32_t* value); ");
            
        }

        // across the files        
        public void usrcfgH_postamble()
        {
            // Finishes the header with the attribute query enum, the generic access prototypes and
            // the externs for the two configuration instances. It then closes the extern "C" block
            // and both guards opened in usrcfgH_preamble.
            _usercfgH_SW.WriteLine("                                                                                                     ");

            // Attr_Query_t is the return type of GetAttributeQType, whose body the
            // usrcfgC_writeQfunc methods build. attr_unknown is its first enumerator and so has
            // the value 0 in C.
            _usercfgH_SW.WriteLine("typedef enum                                                                                         ");
            _usercfgH_SW.WriteLine("{                                                                                                    ");
            _usercfgH_SW.WriteLine("   attr_unknown,                                                                                     ");
            _usercfgH_SW.WriteLine("   attr_string,                                                                                      ");
            _usercfgH_SW.WriteLine("   attr_int                                                                                          ");
            _usercfgH_SW.WriteLine("} Attr_Query_t;                                                                                      ");
            _usercfgH_SW.WriteLine("                                                                                                     ");

            _usercfgH_SW.WriteLine("                                                                                                     ");
            // These prototypes must stay identical to the definitions written by the
            // usrcfgC_writeGeneric methods and the usrcfgC_Rsm preamble methods; otherwise the C
            // compiler reports conflicting types.
            _usercfgH_SW.WriteLine("extern bool           GenericParamSetInt(uint16_t attributeNumber, uint32_t value, bool permanent);  ");
            _usercfgH_SW.WriteLine("extern bool           GenericParamSetString(uint16_t attributeNumber, char* str, bool permanent);    ");
            _usercfgH_SW.WriteLine("extern uint32_t       GenericParamGetInt(uint16_t attributeNumber );                                 ");
            _usercfgH_SW.WriteLine("extern bool           GenericParamGetString(uint16_t attributeNumber, uint32_t * value);             ");
            _usercfgH_SW.WriteLine("extern bool           GenericParamSetIntWithStubFn( uint16_t attributeNumber, uint32_t value, bool permanent); ");
            _usercfgH_SW.WriteLine("extern bool           GenericParamSetStringWithStubFn( uint16_t attributeNumber, char * str, bool permanent);  ");
            _usercfgH_SW.WriteLine("extern uint32_t       GenericParamGetIntWithStubFn( uint16_t attributeNumber );                      ");
            _usercfgH_SW.WriteLine("extern bool           GenericParamGetStringWithStubFn( uint16_t attributeNumber, uint32_t * value ); ");

            // Both instances are declared here for every file that includes the header. The
            // generated set functions write to both, and usrcfgC_write_permstart begins the
            // definition of user_cfg_permanent.
            _usercfgH_SW.WriteLine("extern User_Config_t  user_cfg_temporary;                                                            ");
            _usercfgH_SW.WriteLine("extern User_Config_t  user_cfg_permanent;                                                            ");
            _usercfgH_SW.WriteLine("                                                                                                     ");
            _usercfgH_SW.WriteLine("extern Attr_Query_t   GetAttributeQType(uint16_t attributeNumber);                                   ");

            // end the c++ wrapper            
            _usercfgH_SW.WriteLine("#ifdef __cplusplus                                                                                   ");
            _usercfgH_SW.WriteLine("}                                                                                                    ");
            _usercfgH_SW.WriteLine("#endif                                                                                               ");
            _usercfgH_SW.WriteLine("                                                                                                     ");

            _usercfgH_SW.WriteLine("#endif // SIMULATOR                                                                                  ");

            _usercfgH_SW.WriteLine("                                                                                                     ");
            _usercfgH_SW.WriteLine("#endif  /* __CANOPYAUTOUSER_CFG_H  */                                                                ");

            // This is the only flush of the header writer; closing it writes the buffered header
            // text and releases the file.
            _usercfgH_SW.Close();
        }

        // -----------------------------------------------
        private void usercfgC_preamble_line_write(string line)
        {
            // All C-file preamble and initializer text goes through this helper, one line per
            // call.
            _usercfgC_SW.WriteLine(line);
        }

        // -----------------------------------------------
        public void usrcfgC_preamble()
        {
            // The whole C file sits inside an #ifdef SIMULATOR that usrcfgC_postamble closes, so
            // in any other build it compiles to nothing.
            usercfgC_preamble_line_write("/*                                                                                             ");
            usercfgC_preamble_line_write(" * Copyright (c) 2021 Example Devices Ltd. and/or its affiliates. All rights reserved          ");
            usercfgC_preamble_line_write(" */                                                                                            ");
            usercfgC_preamble_line_write("/*** Note This file is auto-generated  ***/                                                    ");
            usercfgC_preamble_line_write("                                                                                               ");
            usercfgC_preamble_line_write("//-----------------------------------------------------------------------                      ");
            usercfgC_preamble_line_write("//  Canopy Parameter helper routines                                                           ");
            usercfgC_preamble_line_write("//-----------------------------------------------------------------------                      ");
            usercfgC_preamble_line_write("                                                                                               ");
            usercfgC_preamble_line_write("#ifdef SIMULATOR                                                                               ");
            usercfgC_preamble_line_write("                                                                                               ");
            // These standard headers provide strlen, bool and the fixed-width integer types used
            // by the generated set functions and stubs.
            usercfgC_preamble_line_write("#include <stdio.h>                                                                             ");
            usercfgC_preamble_line_write("#include <stdbool.h>                                                                           ");
            usercfgC_preamble_line_write("#include <string.h>                                                                            ");
            usercfgC_preamble_line_write("#include <stdint.h>                                                                            ");
            usercfgC_preamble_line_write("#include <gui/simulator/user_cfg.h>                                                            ");
            // This include must name the header the constructor creates. Its gui/simulator prefix
            // matches the tail of the header folder path, so the folder path, _usercfgHName and
            // this line move together.
            usercfgC_preamble_line_write("#include <gui/simulator/canopyAuto_usercfg.h>                                                  ");
            usercfgC_preamble_line_write("                                                                                               ");
        }

        // -----------------------------------------------
        public void usrcfgC_writeusercfg_row(KeyValuePair<string, ParamContext> kv)
        {
            // Emits one designated initializer; for example, ctype x_mode with cdefaultvalue 1
            // gives ".x_mode = 1,". ctype must name a field of User_Config_t and the default is
            // copied as C text. The trailing comma is legal C even on the last row before
            // usrcfgC_writeusercfg_end.
            usercfgC_preamble_line_write("   ." + kv.Value.ctype + " = " + kv.Value.cdefaultvalue + ",");
        }

        // -----------------------------------------------
        public void usrcfgC_writeusercfg_end()
        {
            // Closes the initializer opened by usrcfgC_write_permstart. Without it the C file does
            // not compile.
            usercfgC_preamble_line_write("};                                                                                             ");
        }

        /// <summary>
        /// Opens the definition of user_cfg_permanent with a value for each fixed field written by
        /// usrcfgH_preamble. The brace is left open so per-parameter rows can follow.
        /// </summary>
        public void usrcfgC_write_permstart()
        {
            usercfgC_preamble_line_write("                                                                                               ");
            usercfgC_preamble_line_write("User_Config_t  user_cfg_permanent = {                                                          ");
            usercfgC_preamble_line_write("   .display_timeout = DispTout_12S,                                                            ");
            usercfgC_preamble_line_write("   .function_key = {                                                                           ");
            // Twenty entries, one per element of function_key[20], each with FuncKey_String as its
            // setting and an empty string. The C# \"\" emits "" in the C text.
            usercfgC_preamble_line_write("      {.setting = FuncKey_String, .string = \"\"},                                             ");
            usercfgC_preamble_line_write("      {.setting = FuncKey_String, .string = \"\"},                                             ");
            usercfgC_preamble_line_write("      {.setting = FuncKey_String, .string = \"\"},                                             ");
            usercfgC_preamble_line_write("      {.setting = FuncKey_String, .string = \"\"},                                             ");
            usercfgC_preamble_line_write("      {.setting = FuncKey_String, .string = \"\"},                                             ");
            usercfgC_preamble_line_write("      {.setting = FuncKey_String, .string = \"\"},                                             ");
            usercfgC_preamble_line_write("      {.setting = FuncKey_String, .string = \"\"},                                             ");
            usercfgC_preamble_line_write("      {.setting = FuncKey_String, .string = \"\"},                                             ");
            usercfgC_preamble_line_write("      {.setting = FuncKey_String, .string = \"\"},                                             ");
            usercfgC_preamble_line_write("      {.setting = FuncKey_String, .string = \"\"},                                             ");
            usercfgC_preamble_line_write("      {.setting = FuncKey_String, .string = \"\"},                                             ");
            usercfgC_preamble_line_write("      {.setting = FuncKey_String, .string = \"\"},                                             ");
            usercfgC_preamble_line_write("      {.setting = FuncKey_String, .string = \"\"},                                             ");
            usercfgC_preamble_line_write("      {.setting = FuncKey_String, .string = \"\"},                                             ");
            usercfgC_preamble_line_write("      {.setting = FuncKey_String, .string = \"\"},                                             ");
            usercfgC_preamble_line_write("      {.setting = FuncKey_String, .string = \"\"},                                             ");
            usercfgC_preamble_line_write("      {.setting = FuncKey_String, .string = \"\"},                                             ");
            usercfgC_preamble_line_write("      {.setting = FuncKey_String, .string = \"\"},                                             ");
            usercfgC_preamble_line_write("      {.setting = FuncKey_String, .string = \"\"},                                             ");
            // The last array entry has no trailing comma, and the array closes on the next line.
            usercfgC_preamble_line_write("      {.setting = FuncKey_String, .string = \"\"}                                              ");
            usercfgC_preamble_line_write("   },                                                                                          ");
            usercfgC_preamble_line_write("   .manual_barcode_entry = Manual_Entry_Yes,                                                   ");
            usercfgC_preamble_line_write("   .manual_quantity_entry = Manual_Entry_Yes,                                                  ");
            usercfgC_preamble_line_write("   .auto_display_brightness = Auto_Disp_BRT_Enable,                                            ");
            usercfgC_preamble_line_write("   .keypad_backlight = Key_BL_Auto,                                                            ");
            usercfgC_preamble_line_write("   .home_key_launch = Home_Key_Launch_Navigator,                                               ");
            usercfgC_preamble_line_write("   .display_on_charge = Disp_On_Charge_Full,                                                   ");
            usercfgC_preamble_line_write("   .qty_manual_barcode_entry = Manual_Entry_Yes,                                               ");
            usercfgC_preamble_line_write("   .qty_manual_quantity_entry = Manual_Entry_Yes,                                              ");
            // Structured fields take nested designated initializers that set both members, here
            // the setting and a user_define of 0.
            usercfgC_preamble_line_write("   .quantity_timeout = {.setting = Qty_Timeout_6S, .user_define = 0},                          ");
            usercfgC_preamble_line_write("   .loc_manual_barcode_entry = Manual_Entry_Yes,                                               ");
            usercfgC_preamble_line_write("   .loc_manual_quantity_entry = Manual_Entry_Yes,                                              ");
            usercfgC_preamble_line_write("   .loc_delimiter = {.setting = Delimiter_Tab, .user_define = 0},                              ");
            usercfgC_preamble_line_write("   .invt_manual_barcode_entry = Manual_Entry_Yes,                                              ");
            usercfgC_preamble_line_write("   .invt_manual_quantity_entry = Manual_Entry_Yes,                                             ");
            usercfgC_preamble_line_write("   .invt_delimiter = {.setting = Delimiter_Tab, .user_define = 0},                             ");
            usercfgC_preamble_line_write("   .invt_store = Invt_Store_Temporary,                                                         ");
            // Ends with a comma so rows from usrcfgC_writeusercfg_row can follow directly.
            usercfgC_preamble_line_write("   .live_capture = Manual_Entry_No,                                                            ");
        }
        // -----------------------------------------------
        public void usrcfgH_attrdef_preamble()
        {
            // Heading before the #define lines from usrcfgH_attrdef_fn. usrcfgH_attrdef_postamble
            // writes the matching closing rule.
            _usercfgH_SW.WriteLine("/****************************************************************************************/           ");
            _usercfgH_SW.WriteLine("/**  attribute defines   **/                                          ");
        }
        // -----------------------------------------------
        public void usrcfgH_attrdef_fn(KeyValuePair<string, Attribute> ka)
        {
            // Produces a line of the form #define ReservedType_attr followed by the attribute
            // number in hex. Two entries with the same ReservedType define the same macro twice.
            _usercfgH_SW.WriteLine("#define " + ka.Value.ReservedType + "_attr" + "   " + ka.Value.AttributeNumberHex);
        }
        // -----------------------------------------------
        public void usrcfgH_attrdef_postamble()
        {
            _usercfgH_SW.WriteLine("/****************************************************************************************/           ");
            _usercfgH_SW.WriteLine(" ");
        }
        // writeout the get and set stub functions
        public void usrcfgC_writeGetFunction(KeyValuePair<string, ParamContext> kv)
        {
            // Uses the WriteLine(format, arg) overload, so any literal brace added to a line that
            // also takes an argument must be doubled. The brace-only lines below take no argument
            // and are written as they stand.
            _usercfgC_SW.WriteLine("// Get Stub Function for {0}", kv.Value.ctype);
            // The get stub takes a uint32_t pointer and the set stub a value; both bodies are
            // empty. Names and parameter types must match the header prototypes and the calls made
            // by the callbacks.
            _usercfgC_SW.WriteLine("void {0}(uint32_t * value)", kv.Value.GetStubFunctionName);
            _usercfgC_SW.WriteLine("{                                                   ");
            _usercfgC_SW.WriteLine("}                                                   ");

            _usercfgC_SW.WriteLine("// Set Stub Function for {0}", kv.Value.ctype);
            _usercfgC_SW.WriteLine("void {0}(uint32_t value)", kv.Value.SetStubFunctionName);
            _usercfgC_SW.WriteLine("{                                                   ");
            _usercfgC_SW.WriteLine("}                                                   ");
        }

        // writeout the set functions.        
        public void usrcfgC_writeSetFunction(KeyValuePair<string, ParamContext> kv)
        {            
            // Chooses the body by parameter type. String parameters get a bounded copy that
            // returns bool; every other type gets a plain assignment that returns void.
            _usercfgC_SW.WriteLine("// Private Set - method for {0}", kv.Value.ctype);
                     
            // The comparison is exact and case-sensitive, so any other spelling of the type falls
            // through to the integer-style body.
            if (kv.Value.cparamtype == "PARAM_TYPE_STRING")
            {
                _usercfgC_SW.WriteLine("bool   {0}(char * str, bool permanent)", kv.Value.SetFunctionName);
                _usercfgC_SW.WriteLine("{                                                                     ");
                _usercfgC_SW.WriteLine("   bool retval = false;                                               ");
                _usercfgC_SW.WriteLine("   int  i;                                                            ");
                // The emitted C rejects a string longer than USER_STR_MAX_SIZE and returns false
                // without touching either instance. For example, with a maximum of 20, a
                // 25-character string is refused.
                _usercfgC_SW.WriteLine("   if ( strlen( str ) <= USER_STR_MAX_SIZE )                          ");
                _usercfgC_SW.WriteLine("   {                                                                  ");
                _usercfgC_SW.WriteLine("      i = 0;                                                          ");
                // The C# "\\0" writes the two characters \0, the C NUL literal. Because the length
                // was already checked, the loop always stops at the NUL rather than at the limit.
                _usercfgC_SW.WriteLine("      while (( str[i] != '\\0') && (i < USER_STR_MAX_SIZE))            ");
                _usercfgC_SW.WriteLine("      {                                                               ");
                // The permanent copy is updated character by character alongside the temporary one
                // only when permanent is true. Otherwise user_cfg_permanent keeps its earlier
                // string.
                _usercfgC_SW.WriteLine("         user_cfg_temporary." + kv.Value.ctype + "[i] = str[i];       ");
                _usercfgC_SW.WriteLine("         if ( permanent )                                             ");
                _usercfgC_SW.WriteLine("            user_cfg_permanent." + kv.Value.ctype + "[i] = str[i];    ");
                _usercfgC_SW.WriteLine("         i++;                                                         ");
                _usercfgC_SW.WriteLine("      }                                                               ");
                // The terminator goes at index i, one past the last copied character; for "abc"
                // three characters are copied and the NUL lands at index 3. This stays in bounds
                // only if the target field holds at least USER_STR_MAX_SIZE + 1 chars.
                _usercfgC_SW.WriteLine("      user_cfg_temporary." + kv.Value.ctype + "[i] = '\\0';            ");
                _usercfgC_SW.WriteLine("      if ( permanent )                                                ");
                _usercfgC_SW.WriteLine("         user_cfg_permanent." + kv.Value.ctype + "[i] = '\\0';         ");
                // true is returned only after the copy and terminator are written. A rejected
                // string leaves retval false.
                _usercfgC_SW.WriteLine("      retval = true;                                                  ");
                _usercfgC_SW.WriteLine("   }                                                                  ");
                _usercfgC_SW.WriteLine("   return retval;                                                     ");
                _usercfgC_SW.WriteLine("}");
                _usercfgC_SW.WriteLine("// ---------------------------------------------");

            }
            else
            {
                // A non-string parameter is stored as a single uint32_t setting in
                // user_cfg_temporary. The permanent path also calls
                // update_config_object_new_parameters before updating user_cfg_permanent.
                _usercfgC_SW.WriteLine("void   {0}(uint32_t setting, bool permanent)", kv.Value.SetFunctionName);
                _usercfgC_SW.WriteLine("{                                                                     ");
                _usercfgC_SW.WriteLine("   user_cfg_temporary." + kv.Value.ctype + " = setting;               ");
                _usercfgC_SW.WriteLine("   if ( permanent )                                                   ");
                _usercfgC_SW.WriteLine("   {                                                                  ");
                _usercfgC_SW.WriteLine("      // update siana structure                                       ");
                // cparamattribute is written verbatim as a C expression, so it must name a
                // constant visible where the C file is compiled.
                _usercfgC_SW.WriteLine("      update_config_object_new_parameters(" + kv.Value.cparamattribute + ", setting); ");
                _usercfgC_SW.WriteLine("      user_cfg_permanent." + kv.Value.ctype + " = setting;            ");
                _usercfgC_SW.WriteLine("   }                                                                  ");
                _usercfgC_SW.WriteLine("}");
                _usercfgC_SW.WriteLine("// ---------------------------------------------");
            }

        }
        // -----------------------------------------------
        // across the files
        public void usrcfgC_writecallbackroutine(KeyValuePair<string, ParamContext> kv)
        {
            // Writes the two callbacks for one parameter, each passing its argument unchanged to
            // the matching stub. usrcfgC_writeGetFunction must therefore also run for the same
            // parameter, or the stub calls have no definition at link time.
            _usercfgC_SW.WriteLine("// -------------------------------------------    ");
            _usercfgC_SW.WriteLine("// Methods for " + kv.Value.ctype);
            _usercfgC_SW.WriteLine("// callback method for " + kv.Value.ctype);

            // Both branches emit a set callback taking a uint32_t value and a get callback taking
            // a uint32_t pointer, matching usrcfgH_Callbackdefine.
            if (kv.Value.cparamtype == "PARAM_TYPE_STRING")
            {
                _usercfgC_SW.WriteLine("void " + kv.Value.csetcallback + "(uint32_t value)   ");
                _usercfgC_SW.WriteLine("{ ");
                // Format overload: {0} becomes the stub name, and the parentheses and argument are
                // literal text.
                _usercfgC_SW.WriteLine("   {0}( value );", kv.Value.SetStubFunctionName);
                _usercfgC_SW.WriteLine("}");
                _usercfgC_SW.WriteLine(" ");
                _usercfgC_SW.WriteLine("void " + kv.Value.cgetcallback + "(uint32_t* value)  ");
                _usercfgC_SW.WriteLine("{ ");
                _usercfgC_SW.WriteLine("   {0}( value );", kv.Value.GetStubFunctionName);
                _usercfgC_SW.WriteLine("}");
            }
            else
            {
                _usercfgC_SW.WriteLine("void " + kv.Value.csetcallback + "(uint32_t value)   ");
                _usercfgC_SW.WriteLine("{ ");
                _usercfgC_SW.WriteLine("   {0}( value );", kv.Value.SetStubFunctionName);
                _usercfgC_SW.WriteLine("}");
                _usercfgC_SW.WriteLine(" ");
                _usercfgC_SW.WriteLine("void " + kv.Value.cgetcallback + "(uint32_t* value)  ");
                _usercfgC_SW.WriteLine("{ ");
                _usercfgC_SW.WriteLine("   {0}( value );", kv.Value.GetStubFunctionName);
                _usercfgC_SW.WriteLine("}");
            }
        }
        // -----------------------------------
        public void usrcfgC_writeGenericGetInt()
        {
            // The emitted GenericParamGetInt returns 0 for every attribute. Its signature must
            // match the extern in usrcfgH_postamble.
            _usercfgC_SW.WriteLine("// -----------------------------------                           ");
            _usercfgC_SW.WriteLine("uint32_t GenericParamGetInt(uint16_t attributeNumber )");
            _usercfgC_SW.WriteLine("{                           ");
            _usercfgC_SW.WriteLine("   return 0;                ");
            _usercfgC_SW.WriteLine("}                           ");
        }

        // -----------------------------------
        // returns false on error
        public void usrcfgC_writeGenericGetString()
        {
            _usercfgC_SW.WriteLine("// -----------------------------------                           ");
            _usercfgC_SW.WriteLine("// returns false on error                                        ");
            // The signature, including the uint32_t pointer parameter, must match the extern in
            // usrcfgH_postamble. The emitted body returns false for every attribute.
            _usercfgC_SW.WriteLine("bool GenericParamGetString(uint16_t attributeNumber, uint32_t * value )");
            _usercfgC_SW.WriteLine("{                                                                ");
            _usercfgC_SW.WriteLine("   return false;                                          ");
            _usercfgC_SW.WriteLine("}                       ");
        }
        // -----------------------------------
        public void usrcfgC_writeGenericSetInt()
        {
            _usercfgC_SW.WriteLine("// ------------------------------------                          ");
            // The emitted GenericParamSetInt returns false for every call. Its signature must
            // match the header prototype.
            _usercfgC_SW.WriteLine("bool GenericParamSetInt(uint16_t attributeNumber, uint32_t value, bool permanent)");
            _usercfgC_SW.WriteLine("{                                                                ");
            _usercfgC_SW.WriteLine("   return false;                                          ");
            _usercfgC_SW.WriteLine("}                       ");
        }
        // -----------------------------------
        public void usrcfgC_writeGenericSetString()
        {
            _usercfgC_SW.WriteLine("// -----------------------------------                           ");
            // The emitted GenericParamSetString returns false for every call. Its signature must
            // match the header prototype.
            _usercfgC_SW.WriteLine("bool GenericParamSetString(uint16_t attributeNumber, char * str, bool permanent)");
            _usercfgC_SW.WriteLine("{                                                                ");
            _usercfgC_SW.WriteLine("   return false;                                          ");
            _usercfgC_SW.WriteLine("}                        ");
        }
        // -----------------------------------
        public void usrcfgC_writeQfuncPreamble()
        {
            // Starts GetAttributeQType and leaves both its body and its switch open.
            // usrcfgC_writeQfuncSnip adds one case per parameter and usrcfgC_writeQfuncPostamble
            // closes both, so the three must be called in that order.
            _usercfgC_SW.WriteLine("Attr_Query_t GetAttributeQType(uint16_t attributeNumber)         ");
            _usercfgC_SW.WriteLine("{                                                                ");
            // retval starts as attr_unknown, which is the result for any attribute number that no
            // case matches.
            _usercfgC_SW.WriteLine("   Attr_Query_t retval = attr_unknown;                                          ");
            _usercfgC_SW.WriteLine("   switch(attributeNumber)  ");
            _usercfgC_SW.WriteLine("   {                        ");
        }
        // -----------------------------------
        public void usrcfgC_writeQfuncSnip(KeyValuePair<string, ParamContext> kv)
        {
            // cname appears only in a trailing C comment. If two parameters share a
            // cparamattribute value, the switch gets duplicate case labels, which C rejects.
            _usercfgC_SW.WriteLine("      case " + kv.Value.cparamattribute + ":  // " + kv.Value.cname);
            // Helper.IsIntValueParam decides the category. Any type it does not report as
            // integer-valued, not only strings, is classed attr_string.
            if (h.IsIntValueParam(kv.Value.cparamtype))
                _usercfgC_SW.WriteLine("         retval = attr_int;                                           ");
            else
                _usercfgC_SW.WriteLine("         retval = attr_string;                                        ");
            // Each case ends with break, so control leaves the switch and no later case's
            // assignment replaces retval.
            _usercfgC_SW.WriteLine("         break;                                                           ");
        }
        // -----------------------------------
        public void usrcfgC_writeQfuncPostamble()
        {
            // Closes the switch and the function opened by usrcfgC_writeQfuncPreamble. An empty
            // parameter set still yields valid C that always returns attr_unknown.
            _usercfgC_SW.WriteLine("   }                                                         ");
            _usercfgC_SW.WriteLine("   return retval;                                            ");
            _usercfgC_SW.WriteLine("}                                                            ");

            // Pushes the buffered C text to disk while leaving the writer open for later sections.
            // The file is completed only by usrcfgC_postamble.
            _usercfgC_SW.Flush();
        }
 
        // ------------------------------------------------
        public void usrcfgC_write(string line)
        {
            // Appends caller-supplied text to the C file verbatim, with no checks, for content the
            // other methods do not produce.
            _usercfgC_SW.WriteLine(line);
        }
        // -----------------------------------
        public void usrcfgC_postamble()
        {
            // Closes the SIMULATOR guard opened by usrcfgC_preamble, then closes the writer and
            // with it the C file stream. Any later write to the C file throws
            // ObjectDisposedException.
            _usercfgC_SW.WriteLine("                                                             ");
            _usercfgC_SW.WriteLine("#endif // SIMULATOR                                          ");
            _usercfgC_SW.Close();
        }

        // --------------------------------------
        // ------------------------
        //  SetIntfn setup code
        //-------------------------
        public void usrcfgC_RsmSetIntfn_preamble()
        {
            _usercfgC_SW.WriteLine("                                                                                         ");
            _usercfgC_SW.WriteLine("                                                                                         ");
            _usercfgC_SW.WriteLine("                                                                                         ");
            // The WithStubFn definitions must keep exactly the signatures declared in
            // usrcfgH_postamble. This one returns true for every call.
            _usercfgC_SW.WriteLine("bool  GenericParamSetIntWithStubFn( uint16_t attributeNumber, uint32_t value, bool permanent) ");
            _usercfgC_SW.WriteLine("{                                                                                        ");
            _usercfgC_SW.WriteLine("                                                                                         ");
            _usercfgC_SW.WriteLine("   return true;                                                                          ");
            _usercfgC_SW.WriteLine("}                                                                                        ");
        }

        // ------------------------
        public void usrcfgC_RsmSetStringfn_preamble()
        {
            _usercfgC_SW.WriteLine("                                                                                         ");
            _usercfgC_SW.WriteLine("                                                                                         ");
            _usercfgC_SW.WriteLine("                                                                                         ");
            // Signature must match the header prototype, including the char pointer. The emitted
            // body returns true for every call.
            _usercfgC_SW.WriteLine("bool  GenericParamSetStringWithStubFn( uint16_t attributeNumber, char * str, bool permanent) ");
            _usercfgC_SW.WriteLine("{                                                                                        ");
            _usercfgC_SW.WriteLine("   return true;                                                                          ");
            _usercfgC_SW.WriteLine("}                                                                                        ");
        }
        // -----------------------
        public void usrcfgC_RsmGetIntfn_preamble()
        {
            _usercfgC_SW.WriteLine("                                                                                         ");
            _usercfgC_SW.WriteLine("                                                                                         ");
            _usercfgC_SW.WriteLine("                                                                                         ");
            // Returns 0 for every attribute. The uint32_t return type must match the header
            // prototype.
            _usercfgC_SW.WriteLine("uint32_t  GenericParamGetIntWithStubFn( uint16_t attributeNumber )                                ");
            _usercfgC_SW.WriteLine("{                                                                                        ");
            _usercfgC_SW.WriteLine("   return 0;                                                                             ");
            _usercfgC_SW.WriteLine("}                                                                                        ");
        }
        // -----------------------
        public void usrcfgC_RsmGetStringfn_preamble()
        {
            _usercfgC_SW.WriteLine("                                                                                         ");
            _usercfgC_SW.WriteLine("                                                                                         ");
            _usercfgC_SW.WriteLine("                                                                                         ");
            // Returns true for every call. The uint32_t pointer parameter must match the header
            // prototype.
            _usercfgC_SW.WriteLine("bool  GenericParamGetStringWithStubFn( uint16_t attributeNumber, uint32_t * value )           ");
            _usercfgC_SW.WriteLine("{                                                                                        ");
            _usercfgC_SW.WriteLine("   return true;                                                                          ");
            _usercfgC_SW.WriteLine("}                                                                                        ");
        }

    }
}
