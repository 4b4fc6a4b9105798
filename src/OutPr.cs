/*
 * Generates three C source files for the firmware's parameter table: a header holding the
 * allparamlines array of parameter descriptors, a user-configuration header, and a matching C file
 * with accessors, switch-based lookups and initialised configuration structs. The constructor
 * deletes and recreates all three files. A driver then calls preamble, per-parameter and postamble
 * methods in order, and each call appends text to one of three StreamWriters that the instance
 * owns for its lifetime. Most generated C constructs are split into three calls: a preamble that
 * opens a function or initializer, a snippet per parameter that adds a case or member, and a
 * postamble that closes it, so the caller must keep that nesting. Each file is closed by its own
 * final postamble, and any write to that file afterwards fails because the writer is disposed.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.IO;

namespace RegParamCollect
{
   /// <summary>
   /// Holds one writer per output file plus a Helper used for type tests, size classes and
   /// special-case text. Paths are fixed under the root folder given to the constructor.
   /// </summary>
   public class OutPr
   {
      /// <summary>
      /// File name of the descriptor header. It is placed under Core/Inc and receives preamble,
      /// owrite rows and postamble.
      /// </summary>
      private const string _ofileName = "canopyAutoParams.h";
      /// <summary>
      /// The generated C file includes "canopyAuto_usercfg.h" as a literal string in
      /// usrcfgC_preamble, so renaming this constant also requires changing that include line.
      /// </summary>
      private const string _usercfgHName = "canopyAuto_usercfg.h";
      private const string _usercfgCName = "canopyAuto_usercfg.c";

      /// <summary>
      /// Set once in the constructor and exposed through the path properties; the paths stay
      /// readable after the files are closed.
      /// </summary>
      private string     _outfilePath;
      private string     _usercfgH_Path;
      private string     _usercfgC_Path;
      /// <summary>
      /// Writer pair for the descriptor header; preamble, owrite, owriteREF and postamble all
      /// target it, and postamble closes it.
      /// </summary>
      FileStream         _curFS = null;
      StreamWriter       _curSW = null;

      /// <summary>
      /// Writer pair for the user header; every usrcfgH method writes here and usrcfgH_postamble
      /// closes it.
      /// </summary>
      FileStream         _usercfgH_FS = null;
      StreamWriter       _usercfgH_SW = null;

      /// <summary>
      /// Writer pair for the user C file; every usrcfgC method writes here and usrcfgC_postamble
      /// closes it.
      /// </summary>
      FileStream         _usercfgC_FS = null;
      StreamWriter       _usercfgC_SW = null;

      /// <summary>
      /// Set only when the descriptor header writer was created; the two usercfg writers report
      /// trouble by throwing instead, so Valid reflects the descriptor header alone.
      /// </summary>
      bool _valid = false;
      /// <summary>
      /// Supplies spcase text, IsIntValueParam and IsStringValueParam tests, and
      /// ConvertParamSizeToType for the emitters below.
      /// </summary>
      Helper   h = new Helper();

      /// <summary>
      /// Both target folders are checked before anything is deleted, so a wrong root folder throws
      /// without touching existing files. The outputs are then deleted and recreated empty in a
      /// fixed order: descriptor header, user header, user C file.
      /// </summary>
      public OutPr(string rootfolder)
      {
         // c is the feature folder that receives the usercfg header and C file; f is the include
         // folder that receives the descriptor header.
         string c = Path.Combine(rootfolder, "Drivers/BSP/Feature");
         string f = Path.Combine(rootfolder, "Core/Inc");

         if(!System.IO.Directory.Exists(c))
         {
            string   emesg = "OutPr: canopyparamdestfolder not found: " + c;
            throw new Exception(emesg);
         }

         if (!System.IO.Directory.Exists(f))
         {
            string emesg = "OutPr: canopycoreincDir folder not found: " + f;
            throw new Exception(emesg);
         }

         // All three deletes run before any file is created. If a later delete throws, for example
         // because that file is open elsewhere, the earlier outputs are already gone.
         _outfilePath = Path.Combine(f, _ofileName);
         if ( System.IO.File.Exists(_outfilePath) ) 
         {
            System.IO.File.Delete(_outfilePath);
         }

         _usercfgH_Path      = Path.Combine(c, _usercfgHName);
         if ( File.Exists(_usercfgH_Path) )
         {
            File.Delete(_usercfgH_Path);
         }

         _usercfgC_Path      = Path.Combine(c, _usercfgCName);
         if ( File.Exists(_usercfgC_Path) )
         {
            File.Delete(_usercfgC_Path);
         }

         // The descriptor header writer is created first and is the only one that sets _valid; the
         // usercfg writers that follow signal failure with exceptions.
         _curFS = new FileStream(_outfilePath, FileMode.Create);
         if ( _curFS != null ) 
         {
            _curSW = new StreamWriter(_curFS);
            if( _curSW != null )
               _valid = true;
         }

         _usercfgH_FS = new FileStream(_usercfgH_Path, FileMode.Create);
         if ( _usercfgH_FS == null ) 
         {
           throw new Exception("OutPr : error in creating _usercfgH_fs");
         }
         _usercfgH_SW = new StreamWriter(_usercfgH_FS);
         if( _usercfgH_SW == null )
         {
            throw new Exception("OutPr : error in creating _usercfgH_sw");
         }

         _usercfgC_FS = new FileStream(_usercfgC_Path, FileMode.Create);
         if ( _usercfgC_FS == null ) 
         {
            throw new Exception("OutPr : error in creating _usercfgC_fs");
         }
         _usercfgC_SW = new StreamWriter(_usercfgC_FS);
         if( _usercfgC_SW == null )
         {
            throw new Exception("OutPr : error in creating _usercfgC_sw");
         }

      } // ctor

      /// <summary>
      /// Writes a raw line to the descriptor header and flushes at once, so the text reaches disk
      /// even if a later step throws before postamble closes the file.
      /// </summary>
      public void owrite( string val )
      {
         _curSW.WriteLine( val );
         _curSW.Flush();
      } // owrite(string)

      /// <summary>
      /// Appends one positional initializer to allparamlines, with the values written as C
      /// expression text in the member order of the paramfilestruct that preamble declares. The
      /// first flag drives the separator: every row except the first begins with a comma and
      /// newline. Three rows therefore come out as row, newline, row, newline, row with no trailing
      /// comma, and postamble then adds the closing brace.
      /// </summary>
      public void owrite(bool first, string ctype, string name, 
                         string paramattribute, string paramsize, string paramsign, 
                         string defaultvalue, string defaultvalstr, string minval, string maxval, string valset, 
                         Helper.SpecialCases specialcase)
      {
         if ( first != true ) _curSW.WriteLine(',');
      
         // The twelfth value, defaultvalstr.Length - 2, fills defaultvaluelength; a 7-character
         // defaultvalstr records 5. The doubled braces in the format are escapes that produce one
         // literal { and }.
         _curSW.Write("  {{ {0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11} }}", 
                        ctype, name, paramattribute, paramsize, paramsign, 
                        defaultvalue, defaultvalstr, minval, maxval, valset, h.spcase(specialcase),
                        defaultvalstr.Length - 2  );
         // Flushing after each row keeps every row written so far on disk if a later parameter
         // throws.
         _curSW.Flush();
      } // owrite(bool, string)

      /// <summary>
      /// Writes a 14-field row to the descriptor header, using the same
      /// comma-before-every-row-but-the-first rule as owrite, and flushes after it.
      /// </summary>
      private void owriteREF(bool first, string ctype, string name, string shortname, string appname, 
                            string paramtype, string paramattribute, string paramsize, string paramsign, 
                            string paramdescr, string defaultvalue,  string csetcallback, 
                            string minval, string maxval, string valset)
      {
         if (first != true) _curSW.WriteLine(',');

         _curSW.Write("  {{ {0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}, {13} }}", 
                        ctype, name, shortname, appname, paramtype, 
                        paramattribute, paramsize, paramsign, paramdescr, 
                        defaultvalue, csetcallback, 
                        minval, maxval, valset );
         _curSW.Flush();
      }

   // -------------------------------------------------------

      public void debugowrite(bool first, string ctype, string name, 
                              string paramattribute, string paramsize, string paramsign, 
                              string defaultvalue, 
                              string minval, string maxval, 
                              string valset )
      {
         // Console counterpart of owrite with nine fields and the same separator rule, so first
         // must be true only for the initial console row; nothing goes to any file.
         if ( first != true ) Console.WriteLine(',');
      
         Console.Write("  {{ {0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8} }}", 
                        ctype, name, paramattribute, paramsize, paramsign, 
                        defaultvalue, minval, maxval, valset );
      } // debugowrite(bool, string)

      /// <summary>
      /// Console counterpart of owriteREF with the same 14 fields and separator rule; nothing goes
      /// to any file.
      /// </summary>
      public void debugowriteREF(bool first, string ctype, string name, string shortname, string appname, 
                            string paramtype, string paramattribute, string paramsize, string paramsign, 
                            string paramdescr, string defaultvalue,  string csetcallback, 
                            string minval, string maxval, string valset)
      {
         if (first != true) Console.WriteLine(',');

         Console.Write("  {{ {0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10}, {11}, {12}, {13} }}", 
                        ctype, name, shortname, appname, paramtype, 
                        paramattribute, paramsize, paramsign, paramdescr, 
                        defaultvalue, csetcallback, 
                        minval, maxval, valset );
      }
   // -------------------------------------------------------

      public bool Valid { get{ return _valid ;} }
      /// <summary>
      /// The three path properties return the values fixed in the constructor, whether or not the
      /// files have been closed.
      /// </summary>
      public string AutousrcfgH_path   { get{ return _usercfgH_Path;} }
      public string AutousrcfgC_path   { get{ return _usercfgC_Path;} }
      public string AutoParamsPath     { get{ return _outfilePath;} }

      /// <summary>
      /// Writes the top of the descriptor header up to the opening of allparamlines and leaves the
      /// array initializer open for owrite rows and postamble. Three array sizes come from sRules,
      /// and usrcfgH_preamble reads the same string limits, so both calls must receive the same
      /// StaticRules for the two headers to agree.
      /// </summary>
      public void preamble(StaticRules sRules)
      {
         preamble_line_write("/*                                                                                                     ");
         preamble_line_write(" * Copyright (c) 2021 Example Devices Inc. and/or its affiliates. All rights reserved                  ");
         preamble_line_write(" */                                                                                                    ");
         preamble_line_write( "                                                                                                       " );
         preamble_line_write( "// ----------------------------------------------------------------------------------------------------" );
         preamble_line_write( "//  Canopy Param attribute definition structure                                                        " );
         preamble_line_write( "//  NOTE This file is auto-generated                                                                   " );
         preamble_line_write( "// ----------------------------------------------------------------------------------------------------" );
         preamble_line_write( "                                                                                                       " );
         preamble_line_write( "#ifndef __CANOPYAUTOPARAMS_H                                                                           " );
         preamble_line_write( "#define __CANOPYAUTOPARAMS_H                                                                           " );
         preamble_line_write( "                                                                                                       " );
         preamble_line_write( "                                                                                                       " );
         preamble_line_write( "#ifdef __cplusplus                                                                                     " );
         preamble_line_write( "extern \"C\" {                                                                                         " );
         preamble_line_write( "#endif                                                                                                 " );
         preamble_line_write( "                                                                                                       " );
         preamble_line_write( "#include <stdint.h>                                                                                    " );
         preamble_line_write("#include \"string.h\"                                                                                  ");
         preamble_line_write("#include <stdio.h>                                                                                     ");
         preamble_line_write("#include <stdarg.h>                                                                                    ");
         preamble_line_write("#include <stdbool.h>                                                                                   ");
         preamble_line_write( "                                                                                                       " );
         preamble_line_write( "                                                                                                       " );
         // C numbers these constants from 0 in the order listed. The specialcase member of each
         // row, written from h.spcase, must name one of them for the array to compile.
         preamble_line_write( "typedef enum                                                                                           " );
         preamble_line_write( "{                                                                                                      " );
         preamble_line_write( "   spc_unknown,                                                                                        " );
         preamble_line_write( "   spc_zlegacy,                                                                                        " );
         preamble_line_write( "   spc_zlegacywithauto,                                                                                " );
         preamble_line_write( "   spc_zreserved,                                                                                      " );
         preamble_line_write( "   spc_vendornew                                                                                       " );
         preamble_line_write( "} SPECIAL_CASE_T;                                                                                      " );
         preamble_line_write( "                                                                                                       " );
         // Rows are positional, so the member order below must match the argument order of the
         // twelve-value format in owrite; inserting or moving a member here shifts every later
         // value.
         preamble_line_write( "const typedef struct                                                                                   " );
         preamble_line_write( "{                                                                                                      " );
         // Sizes for type and name come from the macro-length limits in sRules, so any type or
         // name text longer than these limits would not fit the generated arrays.
         preamble_line_write( string.Format("   char                type[{0}];", sRules.MaxTypeLenInMacro) );
         preamble_line_write(string.Format("   char                name[{0}];", sRules.MaxNameLenInMacro));
         preamble_line_write( "   uint16_t            attribute_number;                                                               " );
         preamble_line_write( "   uint8_t             size;                                                                           " );
         preamble_line_write( "   char                sign[10];                                                                       " );
         preamble_line_write( "   uint32_t            default_value;                                                                  " );
         // Sized as the larger of the legacy and vendor string limits plus 5, which equals
         // CONSOLIDATED_STR_MAX_SIZE + 5 in the user header. With limits of 64 and 32 the member
         // becomes char default_value_string[69].
         preamble_line_write( string.Format("   char                default_value_string[{0}]; // CONSOLIDATED_STR_MAX_SIZE + 5", (sRules.MaxLegacyParamStrLen > sRules.MaxVendorParamStrLen ? sRules.MaxLegacyParamStrLen + 5 : sRules.MaxVendorParamStrLen + 5)) );
         preamble_line_write( "   uint32_t            min_value;   // not valid for string type                                       " );
         preamble_line_write( "   uint32_t            max_value;   // not valid for string type                                       " );
         // gui_value_set holds MaxSetLenInMacro entries; the valset text passed to owrite must be
         // an initializer that fits this many values.
         preamble_line_write(string.Format("   uint32_t            gui_value_set[{0}];", sRules.MaxSetLenInMacro));
         preamble_line_write( "   SPECIAL_CASE_T      specialcase;                                                                    " );
         preamble_line_write( "   uint16_t            defaultvaluelength;                                                              " );
         preamble_line_write( "}paramfilestruct;                                                                                      " );
         preamble_line_write( "                                                                                                       " );
         // The array is left open: owrite appends rows and postamble supplies the closing brace.
         preamble_line_write( "paramfilestruct allparamlines[] = {                                                              " );
      } // preamble(...)

      /// <summary>
      /// Does not flush; postamble flushes and closes once at the end.
      /// </summary>
      private void preamble_line_write(string line)
      {
         _curSW.WriteLine( line );
      }

      /// <summary>
      /// Closes allparamlines, the extern "C" block and the include guard, in that order, then
      /// closes the writer. Closing also flushes the preamble lines that were written without a
      /// flush.
      /// </summary>
      public void postamble()
      {
         preamble_line_write("");
         preamble_line_write( "};                                                                                                      " );
         preamble_line_write("");
         preamble_line_write( "#ifdef __cplusplus                                                                                      " );
         preamble_line_write( "}                                                                                                       " );
         preamble_line_write( "#endif                                                                                                  " );
         preamble_line_write( "                                                                                                        " );
         preamble_line_write( "                                                                                                        " );
         preamble_line_write( "#endif /* __CANOPYAUTOPARAMS_H */                                                                       " );
         _curSW.Close();
      }

   //-------------------------------------------------------------------------
   // usercfgH_ writes

   private void usercfgH_preamble_line_write(string line)
   {
      // No flush here; usrcfgH_postamble closes the writer, which flushes everything buffered.
      _usercfgH_SW.WriteLine( line );
   }

   /// <summary>
   /// Opens the user header: the include guard, #ifndef SIMULATOR, extern "C", the size macros and
   /// the helper structs, then starts typedef struct for User_Config_t without closing it. The
   /// caller adds further members through usrcfgH_write and then calls usrcfgH_termUserConfig to
   /// close the struct.
   /// </summary>
   public void usrcfgH_preamble(StaticRules sRules)
   {
      usercfgH_preamble_line_write("/*                                                                                             ");
      usercfgH_preamble_line_write(" * Copyright (c) 2021 Example Devices Inc. and/or its affiliates. All rights reserved          ");
      usercfgH_preamble_line_write(" */                                                                                            ");
      usercfgH_preamble_line_write("/*** Note This file is auto-generated  ***/                                                    ");
      usercfgH_preamble_line_write( "                                                                                               " );
      usercfgH_preamble_line_write( "#ifndef __CANOPYAUTOUSER_CFG_H                                                                 " );
      usercfgH_preamble_line_write( "#define __CANOPYAUTOUSER_CFG_H                                                                 " );

      usercfgH_preamble_line_write( "                                                                                               " );
      usercfgH_preamble_line_write( "#ifndef SIMULATOR                                                                              " );
      usercfgH_preamble_line_write( "                                                                                               " );

      usercfgH_preamble_line_write( "#ifdef __cplusplus                                                                             " );
      usercfgH_preamble_line_write( " extern \"C\" {                                                                                " );
      usercfgH_preamble_line_write( "#endif                                                                                         " );
      usercfgH_preamble_line_write( "                                                                                               " );
      usercfgH_preamble_line_write( "                                                                                               " );
      usercfgH_preamble_line_write( "/* Public typedef  */                                                                          " );
      // CONSOLIDATED_STR_MAX_SIZE is the larger of the two string limits; with a legacy limit of
      // 64 and a vendor limit of 32 it is 64. The descriptor header's default_value_string adds 5
      // to this same value.
      usercfgH_preamble_line_write(string.Format("#define CONSOLIDATED_STR_MAX_SIZE   {0}  // Larger of all max string sizes", (sRules.MaxLegacyParamStrLen > sRules.MaxVendorParamStrLen ? sRules.MaxLegacyParamStrLen : sRules.MaxVendorParamStrLen)));
      usercfgH_preamble_line_write(string.Format("#define USER_STR_MAX_SIZE           {0}  // Legacy param max string size", sRules.MaxLegacyParamStrLen ));
      usercfgH_preamble_line_write(string.Format("#define ZVENDOR_STR_MAX_SIZE        {0}  // Vendor param max string size", sRules.MaxVendorParamStrLen));

      // Count macros come from sRules, while the word and dword sizes are fixed at 2 and 4 bytes.
      usercfgH_preamble_line_write(string.Format("#define ZVENDOR_STR_MAX_COUNT       {0}", sRules.MaxVendorParamStrCount));
      usercfgH_preamble_line_write(string.Format("#define ZVENDOR_INT_MAX_COUNT       {0}", sRules.MaxVendorParamIntCount));
      usercfgH_preamble_line_write(string.Format("#define ZVENDOR_WORD_MAX_COUNT      {0}", sRules.MaxVendorParamWordCount));
      usercfgH_preamble_line_write(string.Format("#define ZVENDOR_WORD_MAX_SIZE        2"));
      usercfgH_preamble_line_write(string.Format("#define ZVENDOR_DWORD_MAX_COUNT     {0}", sRules.MaxVendorParamDWordCount));
      usercfgH_preamble_line_write(string.Format("#define ZVENDOR_DWORD_MAX_SIZE       4"));
      usercfgH_preamble_line_write( "typedef struct                                                                                 " );
      usercfgH_preamble_line_write( "{                                                                                              " );
      usercfgH_preamble_line_write( "   uint8_t setting;                                                                            " );
      // The +1 leaves room for the terminator after USER_STR_MAX_SIZE characters.
      usercfgH_preamble_line_write( "   char    string[USER_STR_MAX_SIZE + 1];                                                      " );
      usercfgH_preamble_line_write( "} Function_Key_t;                                                                              " );
      usercfgH_preamble_line_write( "                                                                                               " );
      usercfgH_preamble_line_write( "typedef struct                                                                                 " );
      usercfgH_preamble_line_write( "{                                                                                              " );
      usercfgH_preamble_line_write( "   uint8_t setting;                                                                            " );
      usercfgH_preamble_line_write( "   uint8_t user_define;                                                                        " );
      usercfgH_preamble_line_write( "} Quantity_Timeout_t;                                                                          " );
      usercfgH_preamble_line_write( "                                                                                               " );
      usercfgH_preamble_line_write( "typedef struct                                                                                 " );
      usercfgH_preamble_line_write( "{                                                                                              " );
      usercfgH_preamble_line_write( "   uint8_t setting;                                                                            " );
      usercfgH_preamble_line_write( "   char    user_define;                                                                        " );
      usercfgH_preamble_line_write( "} Delimiter_t;                                                                                 " );
      usercfgH_preamble_line_write( "                                                                                               " );
      usercfgH_preamble_line_write( "typedef struct                                                                                 " );
      usercfgH_preamble_line_write( "{                                                                                              " );
      usercfgH_preamble_line_write( "   uint8_t display_timeout;                                                                    " );
      // The 20 here must equal the number of function_key initializers written by usrcfgC_preamble
      // and usrcfgC_write_permstart, each of which emits 20 entries.
      usercfgH_preamble_line_write( "   Function_Key_t function_key[20];                                                            " );
      usercfgH_preamble_line_write( "   uint8_t manual_barcode_entry;                                                               " );
      usercfgH_preamble_line_write( "   uint8_t manual_quantity_entry;                                                              " );
      usercfgH_preamble_line_write( "   uint8_t auto_display_brightness;                                                            " );
      usercfgH_preamble_line_write( "   uint8_t keypad_backlight;                                                                   " );
      usercfgH_preamble_line_write( "   uint8_t home_key_launch;                                                                    " );
      usercfgH_preamble_line_write( "   uint8_t display_on_charge;                                                                  " );
      usercfgH_preamble_line_write( "                                                                                               " );
      usercfgH_preamble_line_write( "   uint8_t qty_manual_barcode_entry;                                                           " );
      usercfgH_preamble_line_write( "   uint8_t qty_manual_quantity_entry;                                                          " );
      // Members of these struct types carry a setting field. The generated accessors reach a value
      // through .setting when a parameter's override enables both ModgblId and ModConfExtraArg.
      usercfgH_preamble_line_write( "   Quantity_Timeout_t quantity_timeout;                                                        " );
      usercfgH_preamble_line_write( "                                                                                               " );
      usercfgH_preamble_line_write( "   uint8_t loc_manual_barcode_entry;                                                           " );
      usercfgH_preamble_line_write( "   uint8_t loc_manual_quantity_entry;                                                          " );
      usercfgH_preamble_line_write( "   Delimiter_t loc_delimiter;                                                                  " );
      usercfgH_preamble_line_write( "                                                                                               " );
      usercfgH_preamble_line_write( "   uint8_t invt_manual_barcode_entry;                                                          " );
      usercfgH_preamble_line_write( "   uint8_t invt_manual_quantity_entry;                                                         " );
      usercfgH_preamble_line_write( "   Delimiter_t invt_delimiter;                                                                 " );
      usercfgH_preamble_line_write( "                                                                                               " );
      usercfgH_preamble_line_write( "   uint8_t invt_store;                                                                         " );
      usercfgH_preamble_line_write( "   uint8_t live_capture;                                                                       " );
      usercfgH_preamble_line_write( "                                                                                               " );
   }

   /// <summary>
   /// Closes the User_Config_t struct opened by usrcfgH_preamble. It must come after the last
   /// member line and before usrcfgH_postamble, whose extern declarations use User_Config_t.
   /// </summary>
   public void usrcfgH_termUserConfig()
   {
      _usercfgH_SW.WriteLine( "} User_Config_t;                                                                                     " );
   }

   /// <summary>
   /// Appends a raw line to the header; any line written between usrcfgH_preamble and
   /// usrcfgH_termUserConfig becomes a member of User_Config_t.
   /// </summary>
   public void usrcfgH_write(string line)
   {
      _usercfgH_SW.WriteLine( line );
   }

   public void usrcfgH_StartCallbackdefines()
   {
      _usercfgH_SW.WriteLine( "/****************************************************************************************/           " );
      _usercfgH_SW.WriteLine( "/** callback definitions **/                                          " );
   }

   /// <summary>
   /// Declares four functions per parameter: the set and get callbacks, then the set and get stubs.
   /// Setters take a uint32_t and getters a uint32_t pointer, the same shapes that
   /// usrcfgC_writecallbackroutine and usrcfgC_writeGetFunction define in the C file.
   /// </summary>
   public void usrcfgH_Callbackdefine(KeyValuePair<string, ParamContext> kv)
   {
      _usercfgH_SW.WriteLine( "void " + kv.Value.csetcallback + "(uint32_t value);");
      _usercfgH_SW.WriteLine( "void " + kv.Value.cgetcallback + "(uint32_t* value);");

      _usercfgH_SW.WriteLine( "void " + kv.Value.SetStubFunctionName + "(uint32_t value); ");
      _usercfgH_SW.WriteLine( "void " + kv.Value.GetStubFunctionName + "(uint32_t* value); ");
   }

   public void usrcfgH_attrdef_preamble()
   {
      _usercfgH_SW.WriteLine( "/****************************************************************************************/           " );
      _usercfgH_SW.WriteLine( "/**  attribute defines   **/                                          " );
   }

   /// <summary>
   /// Emits one #define per Attribute, naming it ReservedType with an _attr suffix and writing
   /// AttributeNumberHex exactly as given as its value.
   /// </summary>
   public void usrcfgH_attrdef_fn(KeyValuePair<string, Attribute> ka)
   {
      _usercfgH_SW.WriteLine( string.Format("#define {0}_attr   {1}", ka.Value.ReservedType, ka.Value.AttributeNumberHex ));
   }

   /// <summary>
   /// TOTALCANOPYPARAMCOUNT is the caller's count. The C function GetCanopyParamCount measures
   /// allparamlines at C compile time instead, so the two agree only when the caller counts the
   /// same rows it wrote through owrite.
   /// </summary>
   public void usrcfgH_attrdef_postamble(int totalcanopyParamCount)
   {
      _usercfgH_SW.WriteLine( " " );
      _usercfgH_SW.WriteLine(string.Format("#define TOTALCANOPYPARAMCOUNT {0}", totalcanopyParamCount ));
      _usercfgH_SW.WriteLine( " " );
      _usercfgH_SW.WriteLine( "/****************************************************************************************/           " );
      _usercfgH_SW.WriteLine( " " );
   }


   /// <summary>
   /// Closes the user header: the attribute query enum, the public prototypes, then the extern "C"
   /// block, the SIMULATOR block and the include guard, in that nesting order. It flushes and
   /// closes the header.
   /// </summary>
   public void usrcfgH_postamble()
   {
      // Attr_Query_t is defined here near the end of the header. Its constants are what the
      // generated GetAttributeQType returns and what the generated integer set callbacks test.
      _usercfgH_SW.WriteLine( "                                                                                                     " );
      _usercfgH_SW.WriteLine( "typedef enum                                                                                         " );
      _usercfgH_SW.WriteLine( "{                                                                                                    " );
      _usercfgH_SW.WriteLine( "   attr_unknown,                                                                                     " );
      _usercfgH_SW.WriteLine( "   attr_string,                                                                                      " );
      _usercfgH_SW.WriteLine( "   attr_intbyte,                                                                                        " );
      _usercfgH_SW.WriteLine( "   attr_intword,                                                                                        " );
      _usercfgH_SW.WriteLine( "   attr_intdword                                                                                        " );
      _usercfgH_SW.WriteLine( "} Attr_Query_t;                                                                                      " );
      _usercfgH_SW.WriteLine( "                                                                                                     " );
      _usercfgH_SW.WriteLine( "                                                                                                     " );
      // The first four externs are the switch-based accessors built from the GenericParam
      // preamble, snippet and postamble writers; the WithStubFn declarations further down are
      // built by the Rsm writers.
      _usercfgH_SW.WriteLine( "extern bool           GenericParamSetInt(uint16_t attributeNumber, uint32_t value, bool permanent);  " );
      _usercfgH_SW.WriteLine( "extern bool           GenericParamSetString(uint16_t attributeNumber, char* str, bool permanent);    " );
      _usercfgH_SW.WriteLine( "extern uint32_t       GenericParamGetInt(uint16_t attributeNumber );                                 " );
      _usercfgH_SW.WriteLine( "extern bool           GenericParamGetString(uint16_t attributeNumber, uint32_t * value);             " );
      _usercfgH_SW.WriteLine( "extern User_Config_t  user_cfg_temporary;                                                            " );
      _usercfgH_SW.WriteLine( "extern User_Config_t  user_cfg_permanent;                                                            " );
      _usercfgH_SW.WriteLine( "                                                                                                     " );
      _usercfgH_SW.WriteLine( "extern Attr_Query_t   GetAttributeQType(uint16_t attributeNumber);                                   " );
      _usercfgH_SW.WriteLine( "extern uint16_t       GenericGetAttributeMaxLen(uint16_t attributeNumber);                           " );
      _usercfgH_SW.WriteLine( "extern uint16_t       GetBucketIndex(uint16_t attributeNumber);                                      " );
      _usercfgH_SW.WriteLine( "extern uint16_t       GenericGetAttributeByName(char * attrname);                                    " );
      _usercfgH_SW.WriteLine( "extern uint32_t       GetSCode(char * str);                                                          " );
      _usercfgH_SW.WriteLine( "extern uint16_t       GetCanopyParamCount();                                                         " );
      _usercfgH_SW.WriteLine( "extern void           PrintCanopyParams();                                                           " );
      _usercfgH_SW.WriteLine( "extern uint16_t       GetCanopyAttrNumFromIndex(uint16_t index, uint8_t * error);                     " );
      _usercfgH_SW.WriteLine( "extern uint32_t       GetCanopyDefaultValIntFromIndex(uint16_t index, uint8_t * error);              " );
      _usercfgH_SW.WriteLine( "extern void           GetCanopyDefaultStringFromIndex(uint16_t index, char * p_result, uint8_t plen, uint8_t * error);   " );
      _usercfgH_SW.WriteLine( "extern uint32_t       GetCanopyMinValFromIndex(uint16_t index, uint8_t * error);                     " );
      _usercfgH_SW.WriteLine( "extern uint32_t       GetCanopyMaxValFromIndex(uint16_t index, uint8_t * error);                     " );
      _usercfgH_SW.WriteLine( "extern bool           IsCanopyAttributeVendorType(uint16_t index, uint8_t * error);                  " );
      _usercfgH_SW.WriteLine( "extern uint16_t       GetCanopyIndexFromAttrNum(uint16_t attributeNumber, uint8_t * error);          " );
      _usercfgH_SW.WriteLine( "extern uint32_t       GetCanopyDefaultValueIntFromAttr(uint16_t AttributeNumber, uint8_t* error);    " );

      _usercfgH_SW.WriteLine("extern bool           GenericParamSetIntWithStubFn( uint16_t attributeNumber, uint32_t value, bool permanent ); ");
      _usercfgH_SW.WriteLine("extern bool           GenericParamSetStringWithStubFn( uint16_t attributeNumber, char * str, bool permanent );  ");
      _usercfgH_SW.WriteLine("extern uint32_t       GenericParamGetIntWithStubFn( uint16_t attributeNumber );                                 ");
      _usercfgH_SW.WriteLine("extern bool           GenericParamGetStringWithStubFn( uint16_t attributeNumber, uint32_t * value );       ");

      // Closes the blocks opened in usrcfgH_preamble from the innermost out: extern "C", then
      // SIMULATOR, then the include guard.
      _usercfgH_SW.WriteLine( "#ifdef __cplusplus                                                                                   " );
      _usercfgH_SW.WriteLine( "}                                                                                                    " );
      _usercfgH_SW.WriteLine( "#endif                                                                                               " );
      _usercfgH_SW.WriteLine( "                                                                                                     " );
      _usercfgH_SW.WriteLine( "#endif // NOT SIMULATOR                                                                                  " );
      _usercfgH_SW.WriteLine( "                                                                                                     " );
      _usercfgH_SW.WriteLine( "#endif  /* __CANOPYAUTOUSER_CFG_H  */                                                                " );

      _usercfgH_SW.Close();
   }
   
   //-------------------------------------------------------------------
   // usrcfgC ( );

   private void usercfgC_preamble_line_write(string line)
   {
      // No flush here; the generic function postambles flush, and usrcfgC_postamble closes the
      // writer.
      _usercfgC_SW.WriteLine( line );
   }

   /// <summary>
   /// Starts the C file: opens #ifndef SIMULATOR, includes the generated user header by its fixed
   /// name, and begins the user_cfg_temporary initializer with 20 function_key entries and
   /// live_capture. The brace stays open for usrcfgC_writeusercfg_row lines and
   /// usrcfgC_writeusercfg_end.
   /// </summary>
   public void usrcfgC_preamble()
   {
      usercfgC_preamble_line_write("/*                                                                                             ");
      usercfgC_preamble_line_write(" * Copyright (c) 2021 Example Devices Inc. and/or its affiliates. All rights reserved          ");
      usercfgC_preamble_line_write(" */                                                                                            ");
      usercfgC_preamble_line_write("/*** Note This file is auto-generated  ***/                                                    ");
      usercfgC_preamble_line_write( "                                                                                               " );

      usercfgC_preamble_line_write( "#ifndef SIMULATOR                                                                              " );
      usercfgC_preamble_line_write( "                                                                                               " );
      usercfgC_preamble_line_write( "//-----------------------------------------------------------------------                      " );
      usercfgC_preamble_line_write( "//  Canopy Parameter helper routines                                                           " );
      usercfgC_preamble_line_write( "//-----------------------------------------------------------------------                      " );
      usercfgC_preamble_line_write( "                                                                                               " );
      usercfgC_preamble_line_write( "#include <stdio.h>                                                                             " );
      usercfgC_preamble_line_write( "#include <stdbool.h>                                                                             " );
      usercfgC_preamble_line_write( "#include <string.h>                                                                             " );
      usercfgC_preamble_line_write( "#include <stdint.h>                                                                             " );
      usercfgC_preamble_line_write( "#include \"user_cfg.h\"                                                                        " );
      usercfgC_preamble_line_write( "#include \"canopyAuto_usercfg.h\"                                                              " );
      usercfgC_preamble_line_write( "#include \"user_cfg_wrapper.hpp\"                                                              " );
      usercfgC_preamble_line_write( "                                                                                               " );
      // Designated initializers name each member, so rows need not follow the struct's member
      // order; in a static initializer any member not named is zero-initialised by C rules.
      usercfgC_preamble_line_write( "User_Config_t  user_cfg_temporary = {                                                          " );
      usercfgC_preamble_line_write( "   .function_key = {                                                                           " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"}                                              " );
      usercfgC_preamble_line_write( "   },                                                                                          " );
      // The trailing comma lets the per-parameter rows follow directly.
      usercfgC_preamble_line_write( "   .live_capture = Manual_Entry_No,                                                            " );
   }

   /// <summary>
   /// Writes one member initializer holding the parameter's default. The member is chosen three
   /// ways: the ModgblId member's .setting when both override options are on, the ModgblId member
   /// when only ModgblId is on, or the ctype member otherwise. The get and set writers make the
   /// same choice, so all three must change together.
   /// </summary>
   public void usrcfgC_writeusercfg_row(KeyValuePair<string, ParamContext> kv)
   {
      if ( kv.Value.overrideopt.ModgblIdEnable == true && kv.Value.overrideopt.ModConfExtraArgEnable == true )
      {
         // In this branch the line stops after .setting = default and appends ModConfExtraArg
         // verbatim, so that text must complete the nested initializer, including its closing
         // brace and trailing comma. The {{ in the format becomes a single {.
         usercfgC_preamble_line_write( string.Format("   .{0} = {{.setting = {1}{2}", kv.Value.overrideopt.ModgblId, kv.Value.cdefaultvalue, kv.Value.overrideopt.ModConfExtraArg ));
      }
      else if ( kv.Value.overrideopt.ModgblIdEnable == true )
      {
         usercfgC_preamble_line_write( string.Format("   .{0} = {1},", kv.Value.overrideopt.ModgblId, kv.Value.cdefaultvalue));
      }
      else
         usercfgC_preamble_line_write( "   ." + kv.Value.ctype + " = " + kv.Value.cdefaultvalue + ",");
   }
      
   /// <summary>
   /// Closes whichever initializer is open; it is needed once after the temporary rows and once
   /// after the permanent rows.
   /// </summary>
   public void usrcfgC_writeusercfg_end()
   {
      usercfgC_preamble_line_write( "};                                                                                             " );
   }

   /// <summary>
   /// Opens user_cfg_permanent with the same fixed function_key and live_capture entries as
   /// user_cfg_temporary. The caller then writes the rows again and ends with
   /// usrcfgC_writeusercfg_end, so both structs start from the same defaults when the same rows are
   /// written.
   /// </summary>
   public void usrcfgC_write_permstart()
   {
      usercfgC_preamble_line_write( "                                                                                               " );
      usercfgC_preamble_line_write( "User_Config_t  user_cfg_permanent = {                                                          " );
      usercfgC_preamble_line_write( "   .function_key = {                                                                           " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"},                                             " );
      usercfgC_preamble_line_write( "      {.setting = FuncKey_String, .string = \"\"}                                              " );
      usercfgC_preamble_line_write( "   },                                                                                          " );
      usercfgC_preamble_line_write( "   .live_capture = Manual_Entry_No,                                                            " );
   }

   /// <summary>
   /// Emits the private getter for one parameter, then empty get and set stub bodies where needed.
   /// String getters copy into a caller's buffer passed as a uint32_t pointer; integer getters
   /// return the value. Both read from user_cfg_temporary, never from user_cfg_permanent.
   /// </summary>
   public void usrcfgC_writeGetFunction(KeyValuePair<string, ParamContext> kv)
   {
      // This WriteLine overload formats its arguments, so {0} becomes ctype.
      _usercfgC_SW.WriteLine( "// Private Get - method for {0}", kv.Value.ctype );
      
      if(kv.Value.cparamtype == "PARAM_TYPE_STRING")
      {
         // The pointer form matches what the generated GenericParamGetString passes through
         // unchanged.
         _usercfgC_SW.WriteLine( "void  {0}(uint32_t * str)", kv.Value.GetFunctionName);
         _usercfgC_SW.WriteLine( "{                                                   " );
         _usercfgC_SW.WriteLine( "   int len = strlen(user_cfg_temporary." + kv.Value.ctype + ");                                 ");
         _usercfgC_SW.WriteLine( "   // add 1 to length to account for null terminator                                            " );
         if ( kv.Value.specialcase == Helper.SpecialCases.spc_vendornew )
         {
            // When the string fits, the copy length is strlen + 1, which carries the terminator
            // along; a 5-character value copies 6 bytes. When strlen exceeds the limit, exactly
            // the limit is passed to strncpy. Vendor strings use ZVENDOR_STR_MAX_SIZE; every other
            // case uses USER_STR_MAX_SIZE.
            _usercfgC_SW.WriteLine( "   strncpy((char *)str, user_cfg_temporary.{0}, (strlen(user_cfg_temporary.{1}) > ZVENDOR_STR_MAX_SIZE ? ZVENDOR_STR_MAX_SIZE : strlen(user_cfg_temporary.{2})+1)); ", kv.Value.ctype, kv.Value.ctype, kv.Value.ctype );
         }
         else
         {
            _usercfgC_SW.WriteLine( "   strncpy((char *)str, user_cfg_temporary.{0}, (strlen(user_cfg_temporary.{1}) > USER_STR_MAX_SIZE ? USER_STR_MAX_SIZE : strlen(user_cfg_temporary.{2})+1)); ", kv.Value.ctype, kv.Value.ctype, kv.Value.ctype );
         }
         _usercfgC_SW.WriteLine( "}                                                   " );
      }
      else
      {
         // Integer getters take no arguments, which is the form that the GenericParamGetInt cases
         // call.
         _usercfgC_SW.WriteLine( "uint32_t   {0}(void)", kv.Value.GetFunctionName);
         _usercfgC_SW.WriteLine("{                                                   ");
         // The member choice matches usrcfgC_writeusercfg_row, so the getter reads the same field
         // that the initializer filled.
         if ( kv.Value.overrideopt.ModgblIdEnable == true  && kv.Value.overrideopt.ModConfExtraArgEnable == true)
            _usercfgC_SW.WriteLine( string.Format("    return user_cfg_temporary.{0}.setting;",kv.Value.overrideopt.ModgblId ));
         else if ( kv.Value.overrideopt.ModgblIdEnable == true  && kv.Value.overrideopt.ModConfExtraArgEnable == false)
            _usercfgC_SW.WriteLine( string.Format("    return user_cfg_temporary.{0};",kv.Value.overrideopt.ModgblId ));
         else
            _usercfgC_SW.WriteLine( "   return user_cfg_temporary." + kv.Value.ctype + ";");
         _usercfgC_SW.WriteLine( "}                                                   " );
      }
      // An empty stub body is emitted only when GetStubFnInCode is false and the parameter is not
      // spc_zlegacywithauto. Stubs for those parameters are still declared by
      // usrcfgH_Callbackdefine and called by the callbacks, so their definitions have to be
      // supplied outside this file for the program to link.
      if ( kv.Value.GetStubFnInCode == false && kv.Value.specialcase != Helper.SpecialCases.spc_zlegacywithauto )
      {
         _usercfgC_SW.WriteLine( "// Get Stub Function for {0}", kv.Value.ctype );
         _usercfgC_SW.WriteLine( "void {0}(uint32_t * value)", kv.Value.GetStubFunctionName );
         _usercfgC_SW.WriteLine( "{                                                   " );
         _usercfgC_SW.WriteLine( "}                                                   " );
      }

      // The set stub follows the same rule as the get stub above, keyed on SetStubFnInCode.
      if ( kv.Value.SetStubFnInCode == false && kv.Value.specialcase != Helper.SpecialCases.spc_zlegacywithauto )
      {
         _usercfgC_SW.WriteLine( "// Set Stub Function for {0}", kv.Value.ctype );
         _usercfgC_SW.WriteLine( "void {0}(uint32_t value)", kv.Value.SetStubFunctionName );
         _usercfgC_SW.WriteLine( "{                                                   " );
         _usercfgC_SW.WriteLine( "}                                                   " );
      }
      
   } // usrcfgC_writeGetFunction()

   /// <summary>
   /// Emits the private setter. String setters return bool and refuse strings over the limit;
   /// integer setters return void and do no range check, because that check lives in the
   /// GenericParamSetInt case. Both always write user_cfg_temporary and write user_cfg_permanent
   /// only when permanent is true, and only a permanent write can trigger a flash update.
   /// </summary>
   public void usrcfgC_writeSetFunction(KeyValuePair<string, ParamContext> kv)
   {
      _usercfgC_SW.WriteLine( "// Private Set - method for {0}", kv.Value.ctype );

      if(kv.Value.cparamtype == "PARAM_TYPE_STRING")
      {
         // The bool result is what the GenericParamSetString case stores as its own retval.
         _usercfgC_SW.WriteLine( "bool   {0}(char * str, bool permanent)", kv.Value.SetFunctionName);

         _usercfgC_SW.WriteLine( "{                                                                     " );
         _usercfgC_SW.WriteLine( "   bool retval = false;                                               " );
         _usercfgC_SW.WriteLine( "   int  i;                                                            " );
         _usercfgC_SW.WriteLine( "   uint8_t * p_mstr;                                                  " );
         _usercfgC_SW.WriteLine( "                                                                      " );
         // The length check uses the vendor limit for spc_vendornew and the user limit otherwise.
         // Against a limit of 10, a 10-character string passes, while an 11-character one returns
         // false without touching either struct.
         if ( kv.Value.specialcase == Helper.SpecialCases.spc_vendornew )
            _usercfgC_SW.WriteLine( "   if ( strlen( str ) <= ZVENDOR_STR_MAX_SIZE )                   " );
         else
            _usercfgC_SW.WriteLine( "   if ( strlen( str ) <= USER_STR_MAX_SIZE )                      " );
         _usercfgC_SW.WriteLine( "   {                                                                  " );
         _usercfgC_SW.WriteLine( "      i = 0;                                                          " );
         // The loop bound repeats the limit. For a 10-character string, indexes 0 to 9 are copied
         // and the terminator is then written at index 10.
         if ( kv.Value.specialcase == Helper.SpecialCases.spc_vendornew )
            _usercfgC_SW.WriteLine( "      while (( str[i] != '\\0') && (i < ZVENDOR_STR_MAX_SIZE))    " );
         else
            _usercfgC_SW.WriteLine( "      while (( str[i] != '\\0') && (i < USER_STR_MAX_SIZE))       " );
         _usercfgC_SW.WriteLine( "      {                                                               " );
         _usercfgC_SW.WriteLine( "         user_cfg_temporary." + kv.Value.ctype + "[i] = str[i];       " );
         _usercfgC_SW.WriteLine( "         if ( permanent )                                             " );
         _usercfgC_SW.WriteLine( "            user_cfg_permanent." + kv.Value.ctype + "[i] = str[i];    " );
         _usercfgC_SW.WriteLine( "         i++;                                                         " );
         _usercfgC_SW.WriteLine( "      }                                                               " );
         // The terminator is placed at i, one past the last copied character, in the temporary
         // copy always and in the permanent copy only when permanent is true.
         _usercfgC_SW.WriteLine( "      user_cfg_temporary." + kv.Value.ctype + "[i] = '\\0';           " );
         _usercfgC_SW.WriteLine( "      if ( permanent )                                                " );
         _usercfgC_SW.WriteLine( "      {                                                               " );
         _usercfgC_SW.WriteLine( "         user_cfg_permanent." + kv.Value.ctype + "[i] = '\\0';        " );
         
         _usercfgC_SW.WriteLine( "                                                                      " );
         // Flash is updated only when permanent is true and GetFlashConfigurationToGUIFlag is
         // clear. Vendor strings call update_config_object_new_param_str with the attribute and
         // the string, the two legacy cases call SetGuiConfigurationToFlash, and any other special
         // case gets no flash call at all.
         _usercfgC_SW.WriteLine( "         if (!GetFlashConfigurationToGUIFlag)                            " );
         _usercfgC_SW.WriteLine( "         {                                                               " );
         if ( kv.Value.specialcase == Helper.SpecialCases.spc_vendornew )
         {
            _usercfgC_SW.WriteLine( "            // update bucket structure and flash                            " );
            _usercfgC_SW.WriteLine( "            p_mstr = (uint8_t *) str;                                       " );
            _usercfgC_SW.WriteLine( "            update_config_object_new_param_str(" + kv.Value.cparamattribute + ", p_mstr); ");
         }
         else if ( kv.Value.specialcase == Helper.SpecialCases.spc_zlegacy  || kv.Value.specialcase == Helper.SpecialCases.spc_zlegacywithauto)
         {
            _usercfgC_SW.WriteLine( "            // update GuiConfigurationData  and Flash                       " );
            _usercfgC_SW.WriteLine( "            SetGuiConfigurationToFlash();                                   " );
         }
         _usercfgC_SW.WriteLine( "         }                                                                      " );
         _usercfgC_SW.WriteLine( "      }                                                                         " );
         // retval becomes true whenever the length check passed, whether or not permanent was set.
         _usercfgC_SW.WriteLine( "      retval = true;                                                            " );
         _usercfgC_SW.WriteLine( "   }                                                                  " );
         _usercfgC_SW.WriteLine( "   return retval;                                                     " );
         _usercfgC_SW.WriteLine("}");
         _usercfgC_SW.WriteLine("// ---------------------------------------------");
      }
      else
      {
         // Integer setters return nothing, so the GenericParamSetInt case sets retval itself after
         // calling them.
         _usercfgC_SW.WriteLine( "void   {0}(uint32_t setting, bool permanent)", kv.Value.SetFunctionName);
         _usercfgC_SW.WriteLine( "{                                                                     " );
         // The member choice here and in the permanent branch matches usrcfgC_writeusercfg_row and
         // the getter.
         if ( kv.Value.overrideopt.ModgblIdEnable == true  && kv.Value.overrideopt.ModConfExtraArgEnable == true)
            _usercfgC_SW.WriteLine( string.Format("   user_cfg_temporary.{0}.setting = setting;",kv.Value.overrideopt.ModgblId ));
         else if ( kv.Value.overrideopt.ModgblIdEnable == true  && kv.Value.overrideopt.ModConfExtraArgEnable == false)
            _usercfgC_SW.WriteLine( string.Format("   user_cfg_temporary.{0} = setting;",kv.Value.overrideopt.ModgblId ));
         else
            _usercfgC_SW.WriteLine( "   user_cfg_temporary." + kv.Value.ctype + " = setting;               ");

         _usercfgC_SW.WriteLine( "   if ( permanent )                                                   " );
         _usercfgC_SW.WriteLine( "   {                                                                  " );
         if ( kv.Value.overrideopt.ModgblIdEnable == true  && kv.Value.overrideopt.ModConfExtraArgEnable == true)
            _usercfgC_SW.WriteLine( string.Format("      user_cfg_permanent.{0}.setting = setting;",kv.Value.overrideopt.ModgblId ));
         else if ( kv.Value.overrideopt.ModgblIdEnable == true  && kv.Value.overrideopt.ModConfExtraArgEnable == false)
            _usercfgC_SW.WriteLine( string.Format("      user_cfg_permanent.{0} = setting;",kv.Value.overrideopt.ModgblId ));
         else
            _usercfgC_SW.WriteLine( "      user_cfg_permanent." + kv.Value.ctype + " = setting;            ");

         // The flash rule mirrors the string setter; vendor integers pass the attribute and
         // setting to update_config_object_new_param_int.
         _usercfgC_SW.WriteLine( "      if (!GetFlashConfigurationToGUIFlag)                            " );
         _usercfgC_SW.WriteLine( "      {                                                               " );
         if ( kv.Value.specialcase == Helper.SpecialCases.spc_vendornew )
         {
            _usercfgC_SW.WriteLine( "         // update bucket structure and Flash                            " );
            _usercfgC_SW.WriteLine( "         update_config_object_new_param_int(" + kv.Value.cparamattribute + ", setting); ");
         }
         else if ( kv.Value.specialcase == Helper.SpecialCases.spc_zlegacywithauto || kv.Value.specialcase == Helper.SpecialCases.spc_zlegacy )
         {
            _usercfgC_SW.WriteLine( "         // update GuiConfigurationData  and Flash                       " );
            _usercfgC_SW.WriteLine( "         SetGuiConfigurationToFlash();                                   " );
         }
         _usercfgC_SW.WriteLine( "      }                                                                  " );
         _usercfgC_SW.WriteLine( "   }                                                                  " );
         _usercfgC_SW.WriteLine("}");
         _usercfgC_SW.WriteLine("// ---------------------------------------------");
      }
   }

   /// <summary>
   /// Emits the public set and get callbacks declared in the header. Each one routes through the
   /// switch-based generic accessor for its attribute and then calls the matching stub.
   /// </summary>
   public void usrcfgC_writecallbackroutine(KeyValuePair<string, ParamContext> kv)
   {
      _usercfgC_SW.WriteLine("// -------------------------------------------    ");
      _usercfgC_SW.WriteLine("// Methods for " + kv.Value.ctype);
      _usercfgC_SW.WriteLine("// callback method for " + kv.Value.ctype);
      if (kv.Value.cparamtype == "PARAM_TYPE_STRING")
      {
         _usercfgC_SW.WriteLine("void " + kv.Value.csetcallback + "(uint32_t value)   ");
         _usercfgC_SW.WriteLine("{ ");
         // The string setter passes the address carried in value as a char pointer and always
         // stores permanently. The set stub is called whether or not that store succeeded.
         _usercfgC_SW.WriteLine("   GenericParamSetString(" + kv.Value.cparamattribute + ", (char *)value, true); ");
         _usercfgC_SW.WriteLine( "   {0}( value );", kv.Value.SetStubFunctionName );
         _usercfgC_SW.WriteLine("}"); _usercfgC_SW.WriteLine(" ");

         _usercfgC_SW.WriteLine("void " + kv.Value.cgetcallback + "(uint32_t* value)  ");
         _usercfgC_SW.WriteLine("{ ");
         // GenericParamGetString fills the buffer addressed by value, and the get stub then
         // receives that same pointer.
         _usercfgC_SW.WriteLine("   GenericParamGetString(" + kv.Value.cparamattribute + ", value ); ");
         _usercfgC_SW.WriteLine( "   {0}( value );",  kv.Value.GetStubFunctionName );
         _usercfgC_SW.WriteLine("}");
      }
      else
      {
         _usercfgC_SW.WriteLine("void " + kv.Value.csetcallback + "(uint32_t value)   ");
         _usercfgC_SW.WriteLine("{ ");
         _usercfgC_SW.WriteLine("   Attr_Query_t attrqtype = attr_unknown;            ");
         _usercfgC_SW.WriteLine("   uint32_t     cvalue = 0;                          ");
         _usercfgC_SW.WriteLine("   uint8_t      error = 0;                           ");
         // The attribute's query type decides how value is read. Byte and word attributes read 8
         // or 16 bits from the address carried in value. Unknown, string and dword types set
         // error, which skips both the store and the stub. For a byte attribute whose addressed
         // byte is 0x2A, cvalue becomes 42.
         _usercfgC_SW.WriteLine( string.Format("   attrqtype = GetAttributeQType({0});", kv.Value.cparamattribute) );
         _usercfgC_SW.WriteLine("   if ( attrqtype == attr_unknown || attrqtype == attr_string || attrqtype == attr_intdword )  ");
         _usercfgC_SW.WriteLine("      error = 1;                                     ");
         _usercfgC_SW.WriteLine("   if ( error == 0 )                                 ");
         _usercfgC_SW.WriteLine("   {                                                 ");
         _usercfgC_SW.WriteLine("      if ( attrqtype == attr_intbyte )                  ");
         _usercfgC_SW.WriteLine("      {                                                 ");
         _usercfgC_SW.WriteLine("         uint8_t pv = *(uint8_t *) value;               ");
         _usercfgC_SW.WriteLine("         cvalue = (uint32_t)pv;                         ");
         _usercfgC_SW.WriteLine("      }                                                 ");
         _usercfgC_SW.WriteLine("      else if (attrqtype == attr_intword )              ");
         _usercfgC_SW.WriteLine("      {                                                 ");
         _usercfgC_SW.WriteLine("         uint16_t pv = *(uint16_t *) value;             ");
         _usercfgC_SW.WriteLine("         cvalue = (uint32_t)pv;                         ");
         _usercfgC_SW.WriteLine("      }                                                 ");
         // Callback sets always store permanently, and the stub receives the widened cvalue rather
         // than the raw value.
         _usercfgC_SW.WriteLine("      GenericParamSetInt(" + kv.Value.cparamattribute + ", cvalue, true); ");
         _usercfgC_SW.WriteLine( "      {0}( cvalue );", kv.Value.SetStubFunctionName );
         _usercfgC_SW.WriteLine("   }                                                 ");
         _usercfgC_SW.WriteLine("}");
         _usercfgC_SW.WriteLine(" ");
         _usercfgC_SW.WriteLine("void " + kv.Value.cgetcallback + "(uint32_t* value)  ");
         _usercfgC_SW.WriteLine("{ ");
         // The result is written through the pointer first, then that same pointer goes to the get
         // stub.
         _usercfgC_SW.WriteLine("   *value = GenericParamGetInt(" + kv.Value.cparamattribute + " ); ");
         _usercfgC_SW.WriteLine( "   {0}( value );", kv.Value.GetStubFunctionName );
         _usercfgC_SW.WriteLine("}");
      }
   } // usrcfgC_writecallbackroutine

   

   // ----------------------------------------------------------------
   // GetInt

   public void usrcfgC_writeGenericGetIntPreamble()
   {
      // Opens GenericParamGetInt; the cases come from usrcfgC_writeGenericGetIntSnip and the
      // postamble closes the function. Each case returns directly, so no break is needed.
      _usercfgC_SW.WriteLine("// -----------------------------------                           ");
      _usercfgC_SW.WriteLine("uint32_t GenericParamGetInt(uint16_t attributeNumber )");
      _usercfgC_SW.WriteLine("{                           ");
      _usercfgC_SW.WriteLine("   switch(attributeNumber)  ");
      _usercfgC_SW.WriteLine("   {                        ");
   }
 
   /// <summary>
   /// Opens GenericParamGetString with retval false; only a matching case sets it to true.
   /// </summary>
   public void usrcfgC_writeGenericGetStringPreamble()
   {
      _usercfgC_SW.WriteLine("// -----------------------------------                           ");
      _usercfgC_SW.WriteLine("// returns false on error                                        ");
      _usercfgC_SW.WriteLine("bool GenericParamGetString(uint16_t attributeNumber, uint32_t * value )");
      _usercfgC_SW.WriteLine("{                                                                ");
      _usercfgC_SW.WriteLine("   bool     retval = false;                                      ");
      _usercfgC_SW.WriteLine("   switch(attributeNumber)  ");
      _usercfgC_SW.WriteLine("   {                        ");
   }

   /// <summary>
   /// Expects an integer parameter, whose getter takes no arguments; this method does not check the
   /// parameter type itself.
   /// </summary>
   public void usrcfgC_writeGenericGetIntSnip(KeyValuePair<string, ParamContext> kv)
   {
      _usercfgC_SW.WriteLine("      case " + kv.Value.cparamattribute + ":  // " + kv.Value.cname);
      _usercfgC_SW.WriteLine("           return " + kv.Value.GetFunctionName + "();");
   }

   /// <summary>
   /// The case passes the caller's pointer to the string getter and reports true for any listed
   /// attribute.
   /// </summary>
   public void usrcfgC_writeGenericGetStringSnip(KeyValuePair<string, ParamContext> kv)
   {
      _usercfgC_SW.WriteLine("      case " + kv.Value.cparamattribute + ":  // " + kv.Value.cname);
      _usercfgC_SW.WriteLine( "         {0}(value);", kv.Value.GetFunctionName);
      _usercfgC_SW.WriteLine("         retval = true;                               ");
      _usercfgC_SW.WriteLine("         break;                                       ");
   }

   /// <summary>
   /// An attribute with no case falls out of the switch and gets 999. The flush pushes the finished
   /// function to disk.
   /// </summary>
   public void usrcfgC_writeGenericGetIntPostamble()
   {
      _usercfgC_SW.WriteLine("   }                                                         ");
      _usercfgC_SW.WriteLine("   // should not get here                                    ");
      _usercfgC_SW.WriteLine("   return 999;  // error return                              ");
      _usercfgC_SW.WriteLine("}                                                            ");
      _usercfgC_SW.Flush();
   }

   /// <summary>
   /// An attribute with no case leaves retval false.
   /// </summary>
   public void usrcfgC_writeGenericGetStringPostamble()
   {
      _usercfgC_SW.WriteLine("   }                                                         ");
      _usercfgC_SW.WriteLine("   return retval;                                            ");
      _usercfgC_SW.WriteLine("}                                                            ");
      _usercfgC_SW.Flush();
   }


   // ----------------------------------------------------------------
   // SetInt / SetString


   public void usrcfgC_writeGenericSetIntPreamble()
   {
      // Opens GenericParamSetInt, which returns false unless some case accepts the value.
      _usercfgC_SW.WriteLine("// returns true - Success                                        ");
      _usercfgC_SW.WriteLine("// returns false - Error");
      _usercfgC_SW.WriteLine("bool GenericParamSetInt(uint16_t attributeNumber, uint32_t value, bool permanent)");
      _usercfgC_SW.WriteLine("{                                                                ");
      _usercfgC_SW.WriteLine("   bool retval = false;                                          ");
      _usercfgC_SW.WriteLine("   switch(attributeNumber)  ");
      _usercfgC_SW.WriteLine("   {                        ");
   }

   /// <summary>
   /// Emits a case that validates an integer before storing it: first the min/max range, then
   /// either any in-range value when editflag holds, or only the values listed in valsetArray.
   /// Throws at generation time when Helper does not treat the parameter as an integer.
   /// </summary>
   public void usrcfgC_writeGenericSetIntSnip(KeyValuePair<string, ParamContext> kv)
   {
      if ( h.IsIntValueParam( kv.Value.cparamtype ) != true )
      {
         string logmsg = "writeGenericSetIntSnip error : called for string parameter";
         throw new Exception(logmsg);
      }

      _usercfgC_SW.WriteLine("      case " + kv.Value.cparamattribute + ":  // " + kv.Value.cname);
      // A minval of exactly "0" drops the lower test, since an unsigned value cannot be below 0.
      // Any other text, including "0x0", keeps the lower test. With minval 1 and maxval 10 the
      // line reads if ( value < 1 || value > 10 ).
      if ( kv.Value.minval == "0")
         _usercfgC_SW.WriteLine("         if (  value > " + kv.Value.maxval + ") ");
      else
         _usercfgC_SW.WriteLine("         if ( value < " + kv.Value.minval + " || value > " + kv.Value.maxval + ") ");
      
      
      // An out-of-range value breaks out of the case with retval still false.
      _usercfgC_SW.WriteLine("            break;                                               ");
      // editflag is inserted as text into the condition, so its string form must be valid C where
      // it appears.
      _usercfgC_SW.WriteLine("         if ( " + kv.Value.editflag +  " == true )  // editflag == true check ");
      _usercfgC_SW.WriteLine( "         {                                                                              ");
      _usercfgC_SW.WriteLine( "            " + kv.Value.SetFunctionName + "( value, permanent );");
      _usercfgC_SW.WriteLine( "            retval = true;                                                              ");
      _usercfgC_SW.WriteLine( "         }                                                                              ");
      _usercfgC_SW.WriteLine("         else                                                    ");
      _usercfgC_SW.WriteLine("         {                                                       ");
      _usercfgC_SW.WriteLine("            switch(value)                                     ");
      _usercfgC_SW.WriteLine("            {                                                 ");
      // Each valset entry becomes a case label that falls through to one shared set call; values
      // 1, 2 and 5 yield three labels ahead of it. With an empty valsetArray no label precedes the
      // set call, so only default is reachable and every value is refused when editflag does not
      // hold.
      foreach( string valset in kv.Value.valsetArray )
      {
        _usercfgC_SW.WriteLine("               case " + valset + ":");
      }
      _usercfgC_SW.WriteLine("                  " + kv.Value.SetFunctionName + "( value, permanent );");
      _usercfgC_SW.WriteLine("                  retval = true;                           ");
      _usercfgC_SW.WriteLine("                  break;                                   ");
      _usercfgC_SW.WriteLine("                                                         ");
      _usercfgC_SW.WriteLine("               default:                                    ");
      _usercfgC_SW.WriteLine("                  break; // error  ");
      _usercfgC_SW.WriteLine("            } // switch                                 ");
      _usercfgC_SW.WriteLine("         }  // else                                     ");
      _usercfgC_SW.WriteLine("         break;                                         ");
   } // usrcfgC_writeGenericSetIntSnip

   /// <summary>
   /// Closes the switch and function; attributes with no case return false.
   /// </summary>
   public void usrcfgC_writeGenericSetIntPostamble()
   {
      _usercfgC_SW.WriteLine("   }                                                         ");
      _usercfgC_SW.WriteLine("   return retval;                                            ");
      _usercfgC_SW.WriteLine("}                                                            ");
      _usercfgC_SW.Flush();
   }

   // ----------------------------------------------------------------
   // SetString

   public void usrcfgC_writeGenericSetStringPreamble()
   {
      // Opens GenericParamSetString; strmaxlen is filled per case from GenericGetAttributeMaxLen.
      _usercfgC_SW.WriteLine("// returns true - Success                                        ");
      _usercfgC_SW.WriteLine("// returns false - Error");
      _usercfgC_SW.WriteLine("bool GenericParamSetString(uint16_t attributeNumber, char * str, bool permanent)");
      _usercfgC_SW.WriteLine("{                                                                ");
      _usercfgC_SW.WriteLine("   bool       retval = false;                                    ");
      _usercfgC_SW.WriteLine("   uint16_t   strmaxlen = 0;                                     ");
      _usercfgC_SW.WriteLine("   switch(attributeNumber)  ");
      _usercfgC_SW.WriteLine("   {                        ");
   }

   /// <summary>
   /// Throws at generation time when Helper classes the parameter as an integer. The emitted case
   /// accepts a string only when it fits the attribute's maximum length, and the result is then the
   /// setter's own bool, which applies its own limit as well.
   /// </summary>
   public void usrcfgC_writeGenericSetStringSnip(KeyValuePair<string, ParamContext> kv)
   {
      if ( h.IsIntValueParam( kv.Value.cparamtype ) != false )
      {
         string logmsg = "writeGenericSetStringSnip error : called for non-string parameter";
         throw new Exception( logmsg );
      }
      _usercfgC_SW.WriteLine("      case " + kv.Value.cparamattribute + ":  // " + kv.Value.cname);
      _usercfgC_SW.WriteLine( string.Format("         strmaxlen = GenericGetAttributeMaxLen({0});", kv.Value.cparamattribute ));
      // With a maximum length of 16, a 16-character string reaches the setter, while a
      // 17-character one breaks out with retval false.
      _usercfgC_SW.WriteLine("         if ( strlen(str) <= strmaxlen )                                   ");
      _usercfgC_SW.WriteLine( "         {                                                              ");
      _usercfgC_SW.WriteLine( "            retval = " + kv.Value.SetFunctionName + "( str, permanent );");
      _usercfgC_SW.WriteLine( "         }                                                              ");
      _usercfgC_SW.WriteLine("         break;                                                         ");
   } // usrcfgC_writeGenericSetStringSnip

   public void usrcfgC_writeGenericSetStringPostamble()
   {
      _usercfgC_SW.WriteLine("   }                                                         ");
      _usercfgC_SW.WriteLine("   return retval;                                            ");
      _usercfgC_SW.WriteLine("}                                                            ");
      _usercfgC_SW.Flush();
   }

   // ----------------------------------------------------------------
   // QType

   public void usrcfgC_writeQfuncPreamble()
   {
      // Opens GetAttributeQType with attr_unknown, which is returned for any attribute without a
      // case.
      _usercfgC_SW.WriteLine("Attr_Query_t GetAttributeQType(uint16_t attributeNumber)         ");
      _usercfgC_SW.WriteLine("{                                                                ");
      _usercfgC_SW.WriteLine("   Attr_Query_t retval = attr_unknown;                                          ");
      _usercfgC_SW.WriteLine("   switch(attributeNumber)  ");
      _usercfgC_SW.WriteLine("   {                        ");
   }

   /// <summary>
   /// Maps each parameter to a query type: strings to attr_string, and integers by size class to
   /// byte, word or dword. Any other size throws at generation time with the parameter and size in
   /// the message, so an unsupported size never reaches the C file.
   /// </summary>
   public void usrcfgC_writeQfuncSnip(KeyValuePair<string, ParamContext> kv)
   {
      _usercfgC_SW.WriteLine("      case " + kv.Value.cparamattribute + ":  // " + kv.Value.cname);
      if ( h.IsIntValueParam( kv.Value.cparamtype ) == true )
      {
         switch( h.ConvertParamSizeToType(kv.Value.cparamsize) )
         {
            case Helper.ParamSizeType.ps_byte: 
               _usercfgC_SW.WriteLine("         retval = attr_intbyte;                                         ");
               break;
            case Helper.ParamSizeType.ps_word: 
               _usercfgC_SW.WriteLine("         retval = attr_intword;                                         ");
               break;
            case Helper.ParamSizeType.ps_dword: 
               _usercfgC_SW.WriteLine("         retval = attr_intdword;                                        ");
               break;
            default:
               string logmsg = string.Format("writeQfuncSnip: unsupported paramtype for {0} paramsize: {1}", kv.Value.ctype, kv.Value.cparamsize );
               throw new Exception( logmsg );
         } // switch
      }
      else
         _usercfgC_SW.WriteLine("         retval = attr_string;                                        ");

      _usercfgC_SW.WriteLine("         break;                                                           ");
   } // usrcfgC_writeQfuncSnip

   public void usrcfgC_writeQfuncPostamble()
   {
      _usercfgC_SW.WriteLine("   }                                                         ");
      _usercfgC_SW.WriteLine("   return retval;                                            ");
      _usercfgC_SW.WriteLine("}                                                            ");
      _usercfgC_SW.Flush();
   }

   // ----------------------------------------------------------------
   // BIfunc

   public void usrcfgC_writeBIfuncPreamble()
   {
      // Opens GetBucketIndex; 0xFF is returned for any attribute without a case.
      _usercfgC_SW.WriteLine("uint16_t  GetBucketIndex(uint16_t attributeNumber )                         ");
      _usercfgC_SW.WriteLine("{                                                                           ");
      _usercfgC_SW.WriteLine("   uint16_t retval = 0xFF;                                                  ");
      _usercfgC_SW.WriteLine("                                                                            ");
      _usercfgC_SW.WriteLine("   switch(attributeNumber)                                                  ");
      _usercfgC_SW.WriteLine("   {                                                                        ");
   }

   /// <summary>
   /// Each case returns the bucketIndex supplied with the parameter; the trailing comment records
   /// name, type and size class so the generated file can be read.
   /// </summary>
   public void usercfgC_writeBIfuncSnip(KeyValuePair<string, ParamContext> kv)
   {
      _usercfgC_SW.WriteLine("      case " + kv.Value.cparamattribute + ": // " + kv.Value.cname + " " + kv.Value.cparamtype + " " + h.ConvertParamSizeToType(kv.Value.cparamsize).ToString() );
      _usercfgC_SW.WriteLine("         retval = " + kv.Value.bucketIndex.ToString() + ";");
      _usercfgC_SW.WriteLine("         break; ");
   }
      
   public void usercfgC_writeBIPostamble()
   {
      _usercfgC_SW.WriteLine("   }                                                                          ");
      _usercfgC_SW.WriteLine("   return retval;                                                             ");
      _usercfgC_SW.WriteLine("}                                                                             ");
      _usercfgC_SW.Flush();
   }


   // ----------------------------------------------------------------
   // pindex from attr num

   public void usrcfgC_writepindexfuncPreamble()
   {
      // Opens GetCanopyIndexFromAttrNum; error is cleared first and set only in the default
      // branch.
      _usercfgC_SW.WriteLine("uint16_t  GetCanopyIndexFromAttrNum(uint16_t attributeNumber, uint8_t *error )  ");
      _usercfgC_SW.WriteLine("{                                                                           ");
      _usercfgC_SW.WriteLine("   uint16_t retval = 0;                                                     ");
      _usercfgC_SW.WriteLine("   *error = 0;                                                              ");
      _usercfgC_SW.WriteLine("                                                                            ");
      _usercfgC_SW.WriteLine("   switch(attributeNumber)                                                  ");
      _usercfgC_SW.WriteLine("   {                                                                        ");
   }

   /// <summary>
   /// allparamlinesindex is written as the attribute's index, the value that the header's
   /// index-based getters take.
   /// </summary>
   public void usrcfgC_writepindexfuncSnip(KeyValuePair<string, ParamContext> kv)
   {
      _usercfgC_SW.WriteLine("      case " + kv.Value.cparamattribute + ": // " + kv.Value.cname + " " + kv.Value.cparamtype );
      _usercfgC_SW.WriteLine("         retval = " + kv.Value.allparamlinesindex.ToString() + ";");
      _usercfgC_SW.WriteLine("         break; ");
   }

   /// <summary>
   /// An unknown attribute sets error to 1 and returns 0. Index 0 is also a valid result, so
   /// callers must check error to tell the two apart.
   /// </summary>
   public void usrcfgC_writepindexfuncPostamble()
   {
      _usercfgC_SW.WriteLine("      default:                                                               ");
      _usercfgC_SW.WriteLine("         *error = 1;                                                         ");
      _usercfgC_SW.WriteLine("         break;                                                              ");
      _usercfgC_SW.WriteLine("  } // switch                                                                ");
      _usercfgC_SW.WriteLine("  return retval;                                                             ");
      _usercfgC_SW.WriteLine("}                                                                            ");
   }

   /// <summary>
   /// Appends a raw line to the C file between the generated sections.
   /// </summary>
   public void usrcfgC_write(string line)
   {
      _usercfgC_SW.WriteLine( line );
   }
   /// <summary>
   /// Closes the #ifndef SIMULATOR block opened in usrcfgC_preamble and closes the file. It must
   /// be the last write to the C source.
   /// </summary>
   public void usrcfgC_postamble()
   {
      _usercfgC_SW.WriteLine( "                                                                                      " );
      _usercfgC_SW.WriteLine( "                                                                                      " ); 
      _usercfgC_SW.WriteLine( "#endif // NOT SIMULATOR                                                                                      " );
      _usercfgC_SW.Close();
   }

   // ----------------------------------------------------------------
   // get attrNum by name

   public void usrcfgC_getbyname_preamble()
   {
      // Opens GenericGetAttributeByName. The calls go in this order: this preamble, one
      // usrcfgC_getbynamesnip per parameter, usrcfgC_getbynamedefaultpreamble, one
      // usrcfgC_getbynamedefaultsnip per flagged parameter, usrcfgC_getbynamedefault_postamble,
      // then usrcfgC_getbyname_postamble.
      _usercfgC_SW.WriteLine( "   // Takes a name and returns the attribute Number              " );
      _usercfgC_SW.WriteLine( "   // Returns 0 on error                                         " );
      _usercfgC_SW.WriteLine( "   //                                                            " );
      _usercfgC_SW.WriteLine( "uint16_t GenericGetAttributeByName(char * attrname)              " );
      _usercfgC_SW.WriteLine( "{                                                                " );
      _usercfgC_SW.WriteLine( "   uint16_t retval = 0;                                          " );
      _usercfgC_SW.WriteLine( "   uint32_t attrscode = 0;                                       " );
      _usercfgC_SW.WriteLine( "                                                                 " );
      // Names are looked up by their summed code first, then confirmed by strcmp. Colliding names
      // fall through to the string comparisons in the default branch.
      _usercfgC_SW.WriteLine( "   attrscode = GetSCode( attrname );                             " );
      _usercfgC_SW.WriteLine( "   switch(attrscode)                                             " );
      _usercfgC_SW.WriteLine( "   {                                                             " );
   }

   /// <summary>
   /// Writes a case keyed on the parameter's namescode. Parameters flagged duplicatescodeflag are
   /// skipped here and belong to usrcfgC_getbynamedefaultsnip instead. If the code matches but
   /// strcmp does not, the case breaks with retval still 0.
   /// </summary>
   public void usrcfgC_getbynamesnip(KeyValuePair<string, ParamContext> kv)
   {
      // spc_zfuture parameters must be filtered out by the caller; this throws rather than
      // emitting a case.
      if ( kv.Value.specialcase == Helper.SpecialCases.spc_zfuture )
      {
         throw new Exception("usercfgC_getbynamesnip : internal error cannot be used with zfuture");
      }

      if ( kv.Value.duplicatescodeflag == true )
         return;

      _usercfgC_SW.WriteLine("      case " + kv.Value.namescode.ToString() + ":// " + kv.Value.cname  );
      // cname is pasted in as strcmp's second argument, so its text must already be a valid C
      // string expression. namescode must equal what the generated GetSCode returns for that name;
      // for a name "ab" that is 97 + 98 = 195.
      _usercfgC_SW.WriteLine("         if (strcmp(attrname, " + kv.Value.cname + ") == 0) retval = " + kv.Value.cparamattribute + ";");
      _usercfgC_SW.WriteLine("         break; ");
   }

   public void usrcfgC_getbynamedefaultpreamble()
   {
      // The default branch collects the names whose codes are flagged as shared, each checked by
      // strcmp in turn.
      _usercfgC_SW.WriteLine("      default: ");
   }

   /// <summary>
   /// Each flagged name adds an if-block inside default. The first strcmp match stores the
   /// attribute and breaks out of the switch; otherwise control moves on to the next block.
   /// </summary>
   public void usrcfgC_getbynamedefaultsnip(KeyValuePair<string, ParamContext> kv)
   {
      if ( kv.Value.specialcase == Helper.SpecialCases.spc_zfuture )
      {
         throw new Exception("usercfgC_getnamedfaultsnip : internal error cannot be used with zfuture");
      }

      // Only flagged parameters may come here; an unflagged one throws, since it already has its
      // own case.
      if ( kv.Value.duplicatescodeflag != true )
      {
         throw new Exception("usercfgC_getnamedfaultsnip: internal error duplicatescode flag must be true");
      }

      _usercfgC_SW.WriteLine( string.Format("         if (strcmp(attrname, {0}) == 0)", kv.Value.cname) );
      _usercfgC_SW.WriteLine("         {                                                                      ");
      _usercfgC_SW.WriteLine("            retval = " + kv.Value.cparamattribute + ";");
      _usercfgC_SW.WriteLine("            break;                                                              ");
      _usercfgC_SW.WriteLine("         }                                                                      ");
   }

   public void usrcfgC_getbynamedefault_postamble()
   {
      // Reached when no flagged name matched, leaving retval at 0.
      _usercfgC_SW.WriteLine("         break;                                                                 ");
   }

   /// <summary>
   /// Closes the switch and function; 0 is the not-found result.
   /// </summary>
   public void usrcfgC_getbyname_postamble()
   {
      _usercfgC_SW.WriteLine("   }                                                                          ");
      _usercfgC_SW.WriteLine("   return retval;                                                             ");
      _usercfgC_SW.WriteLine("}                                                                             ");
   }

   // ----------------------------------------------------------------
   // GetSCode 

   public void usrcfgC_getscodefn()
   {
      // Sums the character values of str into a uint32_t, so names with the same letters in any
      // order share a code: "ab" and "ba" both give 195. An empty string gives 0.
      _usercfgC_SW.WriteLine("uint32_t  GetSCode(char * str)                                   ");
      _usercfgC_SW.WriteLine("{                                                                ");
      _usercfgC_SW.WriteLine("   uint32_t retval = 0;                                          ");
      _usercfgC_SW.WriteLine("                                                                 ");
      _usercfgC_SW.WriteLine("   uint16_t len = strlen(str);                                   ");
      _usercfgC_SW.WriteLine("   uint16_t i = 0;                                               ");
      _usercfgC_SW.WriteLine("   for( i = 0; i < len; i++ )                                    ");
      _usercfgC_SW.WriteLine("   {                                                             ");
      _usercfgC_SW.WriteLine("      retval += (uint32_t)str[i];                                ");
      _usercfgC_SW.WriteLine("   }                                                             ");
      _usercfgC_SW.WriteLine("   return retval;                                                ");
      _usercfgC_SW.WriteLine("}                                                                ");
   }

   // ----------------------------------------------------------------
   // GetAttrNumParamCount 

   public void usrcfgC_getCanopyParamCountfn(int paramentriescount )
   {
      // The count is computed by the C compiler as the size of allparamlines divided by the size
      // of one paramfilestruct, so both must be in scope where this function is compiled. The
      // result does not depend on any count passed to this method.
      _usercfgC_SW.WriteLine("uint16_t  GetCanopyParamCount()                                  ");
      _usercfgC_SW.WriteLine("{                                                                ");
      _usercfgC_SW.WriteLine("   return ( sizeof(allparamlines)/sizeof(paramfilestruct) );     ");
      _usercfgC_SW.WriteLine("}                                                                ");
   }

   /// <summary>
   /// Opens GenericGetAttributeMaxLen; any attribute without a case gets 0.
   /// </summary>
   public void usrcfgC_getMaxLenByAttr_Preamble()
   {
      _usercfgC_SW.WriteLine( "   // Takes a Attribute and returns the Max Len                  " );
      _usercfgC_SW.WriteLine( "   // Returns 0 on error                                         " );
      _usercfgC_SW.WriteLine( "   //                                                            " );
      _usercfgC_SW.WriteLine( "uint16_t GenericGetAttributeMaxLen(uint16_t attributeNumber)     " );
      _usercfgC_SW.WriteLine( "{                                                                " );
      _usercfgC_SW.WriteLine( "   uint16_t retval = 0;                                          " );
      _usercfgC_SW.WriteLine( "                                                                 " );
      _usercfgC_SW.WriteLine( "   switch(attributeNumber)                                       " );
      _usercfgC_SW.WriteLine( "   {                                                             " );
   }

   /// <summary>
   /// Returns the parameter's cparamsize as written, for every type. For string parameters the
   /// generated code also clamps it to the vendor or user macro and prints a message when clamping
   /// occurs: a size of 80 against a limit of 64 prints the attribute, 64 and 80, and returns 64.
   /// </summary>
   public void usrcfgC_getMaxLenByAttrSnip(KeyValuePair<string, ParamContext> kv, StaticRules sRules)
   {
      _usercfgC_SW.WriteLine("      case " + kv.Value.cparamattribute + ": // " + kv.Value.cname + " " + kv.Value.cparamtype );
      _usercfgC_SW.WriteLine("         retval = " + kv.Value.cparamsize + ";");
      if ( h.IsStringValueParam( kv.Value.cparamtype ) )
      {
         if ( kv.Value.specialcase == Helper.SpecialCases.spc_vendornew )
         {
            _usercfgC_SW.WriteLine("         if ( retval > ZVENDOR_STR_MAX_SIZE )");
            _usercfgC_SW.WriteLine("         {                                      ");
            // The limit in the message is taken from sRules at generation time. It matches
            // ZVENDOR_STR_MAX_SIZE only when usrcfgH_preamble received the same StaticRules. The
            // escaped \\r\\n become \r\n in the C source, and %d is left for printf to fill from
            // retval.
            _usercfgC_SW.WriteLine( string.Format("            printf(\"\\r\\nInternal Error: max size for attr:{0} reduced to {1} from %d\", retval);",kv.Value.cparamattribute, sRules.MaxVendorParamStrLen ));
            _usercfgC_SW.WriteLine("            retval = ZVENDOR_STR_MAX_SIZE;      ");
         }
         else
         {
            _usercfgC_SW.WriteLine("         if ( retval > USER_STR_MAX_SIZE )");
            _usercfgC_SW.WriteLine("         {                                      ");
            _usercfgC_SW.WriteLine( string.Format("            printf(\"\\r\\nInternal Error: max size for attr:{0} reduced to {1} from %d\", retval);",kv.Value.cparamattribute, sRules.MaxLegacyParamStrLen ));
            _usercfgC_SW.WriteLine("            retval = USER_STR_MAX_SIZE;      ");
         }
         _usercfgC_SW.WriteLine("         }     ");
      }
      _usercfgC_SW.WriteLine("         break; ");
   }
      
   public void usrcfgC_getMaxLenByAttrPostamble()
   {
      _usercfgC_SW.WriteLine( "   } // switch  ");
      _usercfgC_SW.WriteLine("   return retval;                          ");
      _usercfgC_SW.WriteLine( "} " );
   }


   // ---------------------------------
   // Rsm

   public void usrcfgC_RsmSetIntfn_preamble()
   {
      // Opens GenericParamSetIntWithStubFn, which wraps GenericParamSetInt and then calls the
      // parameter's set stub; attributes without a case return false.
      _usercfgC_SW.WriteLine("                                                                                         ");
      _usercfgC_SW.WriteLine("                                                                                         ");
      _usercfgC_SW.WriteLine("                                                                                         ");
      _usercfgC_SW.WriteLine("bool  GenericParamSetIntWithStubFn( uint16_t attributeNumber, uint32_t value, bool permanent) ");
      _usercfgC_SW.WriteLine("{                                                                                        ");
      _usercfgC_SW.WriteLine("   bool retval = false;                                                                  ");
      _usercfgC_SW.WriteLine("                                                                                         ");
      _usercfgC_SW.WriteLine("   switch( attributeNumber )                                                             ");
      _usercfgC_SW.WriteLine("   {                                                                                     ");
   }

   /// <summary>
   /// Only non-string parameters get a case. The stub runs only if GenericParamSetInt accepted the
   /// value, so refused values never reach it.
   /// </summary>
   public void usrcfgC_RsmSetIntfnSnip(KeyValuePair<string, ParamContext> kv)
   {

      if ( kv.Value.cparamtype != "PARAM_TYPE_STRING")
      {
         _usercfgC_SW.WriteLine("      case " + kv.Value.cparamattribute + ": // " + kv.Value.cname + " " + kv.Value.ctype );
         // The case passes attributeNumber on, so GenericParamSetInt dispatches a second time
         // through its own switch and applies its range and value-set checks.
         _usercfgC_SW.WriteLine("         retval = GenericParamSetInt( attributeNumber, value, permanent);                 " );
         _usercfgC_SW.WriteLine("         if ( retval != false )                                                           " );
         _usercfgC_SW.WriteLine("         {                                                                                " );
         _usercfgC_SW.WriteLine( string.Format("            {0}( value );",kv.Value.SetStubFunctionName) );
         _usercfgC_SW.WriteLine("         }                                                                                " );
         _usercfgC_SW.WriteLine("                                                                                          " );
         _usercfgC_SW.WriteLine("         break;                                                                          " );
      }
   }

   /// <summary>
   /// Closes the wrapper; an unknown attribute returns the initial false.
   /// </summary>
   public void usrcfgC_RsmSetIntfn_postamble()
   {
      _usercfgC_SW.WriteLine("                                                                                         ");
      _usercfgC_SW.WriteLine("   }                                                                                     ");
      _usercfgC_SW.WriteLine("   return retval;                                                                        ");
      _usercfgC_SW.WriteLine("}                                                                                        ");

   }

   /// <summary>
   /// Opens GenericParamSetStringWithStubFn, the string counterpart of the integer wrapper, with
   /// retval false for attributes without a case.
   /// </summary>
   public void usrcfgC_RsmSetStringfn_preamble()
   {
      _usercfgC_SW.WriteLine("                                                                                         ");
      _usercfgC_SW.WriteLine("                                                                                         ");
      _usercfgC_SW.WriteLine("                                                                                         ");
      _usercfgC_SW.WriteLine("bool  GenericParamSetStringWithStubFn( uint16_t attributeNumber, char * str, bool permanent) ");
      _usercfgC_SW.WriteLine("{                                                                                        ");
      _usercfgC_SW.WriteLine("   bool retval = false;                                                                  ");
      _usercfgC_SW.WriteLine("                                                                                         ");
      _usercfgC_SW.WriteLine("   switch( attributeNumber )                                                             ");
      _usercfgC_SW.WriteLine("   {                                                                                     ");
   }

   /// <summary>
   /// Only string parameters get a case, and the stub runs only after a successful store.
   /// </summary>
   public void usrcfgC_RsmSetStringfnSnip(KeyValuePair<string, ParamContext> kv)
   {

      if ( kv.Value.cparamtype == "PARAM_TYPE_STRING" )
      {
         _usercfgC_SW.WriteLine("      case " + kv.Value.cparamattribute + ": // " + kv.Value.cname + " " + kv.Value.ctype );
         _usercfgC_SW.WriteLine("         retval = GenericParamSetString( attributeNumber, (char *)str, permanent);                 " );
         _usercfgC_SW.WriteLine("         if ( retval != false )                                                           " );
         _usercfgC_SW.WriteLine("         {                                                                                " );
         // The set stub takes a uint32_t, so the string pointer is passed to it cast to that type.
         _usercfgC_SW.WriteLine( string.Format("            {0}( (uint32_t)(char *)str );",kv.Value.SetStubFunctionName) );
         _usercfgC_SW.WriteLine("         }                                                                                " );
         _usercfgC_SW.WriteLine("                                                                                          " );
         _usercfgC_SW.WriteLine("         break;                                                                          " );
      }
   }
  
   public void usrcfgC_RsmSetStringfn_postamble()
   {
      _usercfgC_SW.WriteLine("                                                                                         ");
      _usercfgC_SW.WriteLine("   }                                                                                     ");
      _usercfgC_SW.WriteLine("   return retval;                                                                        ");
      _usercfgC_SW.WriteLine("}                                                                                        ");

   }

   /// <summary>
   /// Opens GenericParamGetIntWithStubFn; value stays 0 for an attribute without a case.
   /// </summary>
   public void usrcfgC_RsmGetIntfn_preamble()
   {
      _usercfgC_SW.WriteLine("                                                                                         ");
      _usercfgC_SW.WriteLine("                                                                                         ");
      _usercfgC_SW.WriteLine("                                                                                         ");
      _usercfgC_SW.WriteLine("uint32_t  GenericParamGetIntWithStubFn( uint16_t attributeNumber )                                ");
      _usercfgC_SW.WriteLine("{                                                                                        ");
      _usercfgC_SW.WriteLine("   uint32_t value = 0;                                                                 ");
      _usercfgC_SW.WriteLine("                                                                                         ");
      _usercfgC_SW.WriteLine("   switch( attributeNumber )                                                             ");
      _usercfgC_SW.WriteLine("   {                                                                                     ");
   }

   /// <summary>
   /// Only non-string parameters get a case. Unlike the set wrappers, the get stub is called
   /// unconditionally, with the address of value after GenericParamGetInt has filled it, so
   /// whatever the stub leaves there is returned.
   /// </summary>
   public void usrcfgC_RsmGetIntfnSnip(KeyValuePair<string, ParamContext> kv)
   {

      if ( kv.Value.cparamtype != "PARAM_TYPE_STRING")
      {
         _usercfgC_SW.WriteLine("      case " + kv.Value.cparamattribute + ": // " + kv.Value.cname + " " + kv.Value.ctype );
         _usercfgC_SW.WriteLine("         value = GenericParamGetInt( attributeNumber );                                   " );
         _usercfgC_SW.WriteLine( string.Format("         {0}( &value );",kv.Value.GetStubFunctionName) );
         _usercfgC_SW.WriteLine("         break;                                                                           " );
      }
   }

   /// <summary>
   /// Closes the wrapper and returns value, possibly as changed by the stub.
   /// </summary>
   public void usrcfgC_RsmGetIntfn_postamble()
   {
      _usercfgC_SW.WriteLine("                                                                                         ");
      _usercfgC_SW.WriteLine("   }                                                                                     ");
      _usercfgC_SW.WriteLine("   return value;                                                                         ");
      _usercfgC_SW.WriteLine("}                                                                                        ");
   }

   /// <summary>
   /// Opens GenericParamGetStringWithStubFn; an attribute without a case returns false and leaves
   /// the caller's buffer untouched.
   /// </summary>
   public void usrcfgC_RsmGetStringfn_preamble()
   {
      _usercfgC_SW.WriteLine("                                                                                         ");
      _usercfgC_SW.WriteLine("                                                                                         ");
      _usercfgC_SW.WriteLine("                                                                                         ");
      _usercfgC_SW.WriteLine("bool  GenericParamGetStringWithStubFn( uint16_t attributeNumber, uint32_t * value )           ");
      _usercfgC_SW.WriteLine("{                                                                                        ");
      _usercfgC_SW.WriteLine("   bool retval = false;                                                                 ");
      _usercfgC_SW.WriteLine("                                                                                         ");
      _usercfgC_SW.WriteLine("   switch( attributeNumber )                                                             ");
      _usercfgC_SW.WriteLine("   {                                                                                     ");
   }

   /// <summary>
   /// Only string parameters get a case. The get stub receives the caller's pointer only after
   /// GenericParamGetString has reported success.
   /// </summary>
   public void usrcfgC_RsmGetStringfnSnip(KeyValuePair<string, ParamContext> kv)
   {

      if ( kv.Value.cparamtype == "PARAM_TYPE_STRING" )
      {
         _usercfgC_SW.WriteLine("      case " + kv.Value.cparamattribute + ": // " + kv.Value.cname + " " + kv.Value.ctype );
         _usercfgC_SW.WriteLine("         retval = GenericParamGetString( attributeNumber, value );                                   " );
         _usercfgC_SW.WriteLine("         if ( retval != false )                                                             " );
         _usercfgC_SW.WriteLine("         {                                                                                " );
         _usercfgC_SW.WriteLine( string.Format("            {0}( value );",kv.Value.GetStubFunctionName) );
         _usercfgC_SW.WriteLine("         }                                                                                " );
         _usercfgC_SW.WriteLine("                                                                                          " );
         _usercfgC_SW.WriteLine("         break;                                                                           " );
      }
   }
  
   /// <summary>
   /// Closes the wrapper and returns whether a case filled the buffer.
   /// </summary>
   public void usrcfgC_RsmGetStringfn_postamble()
   {
      _usercfgC_SW.WriteLine("                                                                                         ");
      _usercfgC_SW.WriteLine("   }                                                                                     ");
      _usercfgC_SW.WriteLine("   return retval;                                                                         ");
      _usercfgC_SW.WriteLine("}                                                                                        ");
   }


   } // OutPr
}  // namespace
