/*
 * Holds the relative locations of the calculator's XML data files and icon images as writable
 * public static strings. The language name picks the folder that four of the XML files come from.
 * Paths reads Language.DefaultLanguage only once, while its static fields are initialized, so the
 * language has to be set before Paths is first used.
 */
namespace Calc
{
    public abstract class Language
    {
        /// <summary>
        /// Assigning a new value here changes Paths only if it happens before Paths is first
        /// touched.
        /// </summary>
        public static string DefaultLanguage = "english";
    }

    public abstract class Paths
    {
        /// <summary>
        /// Options.xml sits directly under ../xml, so it does not depend on the language.
        /// </summary>
        public static string Options = "../xml/Options.xml";
        /// <summary>
        /// With "english" this gives ../xml/english/Functions.xml. The concatenation runs once, so
        /// later changes to DefaultLanguage leave these four paths as they were.
        /// </summary>
        public static string Functions = "../xml/" + Language.DefaultLanguage + "/Functions.xml";
        public static string Variables = "../xml/" + Language.DefaultLanguage + "/Variables.xml";
        public static string Operators = "../xml/" + Language.DefaultLanguage + "/Operators.xml";
        public static string Strings = "../xml/" + Language.DefaultLanguage + "/Strings.xml";
        /// <summary>
        /// The remaining image paths are grouped by folder into tabs, toolbar, program and builder.
        /// All end in .ico except RegNow, which is a .bmp.
        /// </summary>
        public static string Results = "../ico/tabs/results.ico";
        public static string Tokens = "../ico/tabs/tokens.ico";
        public static string Errors = "../ico/tabs/errors.ico";
        public static string New = "../ico/toolbar/new.ico";
        public static string Open = "../ico/toolbar/open.ico";
        public static string Save = "../ico/toolbar/save.ico";
        public static string SaveAll = "../ico/toolbar/saveall.ico";
        public static string Cut = "../ico/toolbar/cut.ico";
        public static string Copy = "../ico/toolbar/copy.ico";
        public static string Paste = "../ico/toolbar/paste.ico";
        public static string Undo = "../ico/toolbar/undo.ico";
        public static string Redo = "../ico/toolbar/redo.ico";
        public static string Evaluate = "../ico/toolbar/evaluate.ico";
        public static string Explain = "../ico/toolbar/explain.ico";
        public static string Bold = "../ico/toolbar/bold.ico";
        public static string Italic = "../ico/toolbar/italic.ico";
        public static string Underline = "../ico/toolbar/underline.ico";
        public static string Foreground = "../ico/toolbar/foreground.ico";
        public static string Background = "../ico/toolbar/background.ico";
        public static string Green = "../ico/toolbar/green.ico";
        public static string Red = "../ico/toolbar/red.ico";
        public static string Calc = "../ico/program/calc.ico";
        public static string RegNow = "../ico/program/regnow.bmp";
        public static string Child = "../ico/program/child.ico";
        public static string ClosedFolder = "../ico/builder/closed_folder.ico";
        public static string OpenFolder = "../ico/builder/open_folder.ico";
        public static string Root = "../ico/builder/root.ico";
        public static string Leaf = "../ico/builder/leaf.ico";
        public static string UDF = "../ico/builder/udf.ico";
    }
}
