/*
 * Maps controller type text to ControllerTargetTypes values and maps those values back to display
 * names. ParseControllerType normalizes the text by taking the part before the first '/',
 * lowercasing it and removing "pacdrive", spaces and hyphens. It then tests pattern-based families
 * in a fixed order and finally exact names. GetControllerTypeString applies the same normalization
 * without classifying, and ParseCoDeSysV3ControllerType classifies by a numeric type and
 * identifier instead of text.
 */
using System.Text.RegularExpressions;

namespace Evberen.XO.Utility.Defines
{
    /// <summary>
    /// Hardware related defines now native within the Utility.
    /// </summary>
    public class Hardware
    {
        #region Public methods

        /// <summary>
        /// Passes false, so "C400" and "C600" both give the combined C400600 value.
        /// </summary>
        public static ControllerTargetTypes ParseControllerType(string controllerType)
        {
            return ParseControllerType(controllerType, false);
        }

        /// <summary>
        /// Parse and return controller type.
        /// </summary>
        /// <param name="controllerType">Controller Type as string.</param>
        /// <returns>Enum ControllerTargetTypes</returns>
        public static ControllerTargetTypes ParseControllerType(string controllerType, bool exactlyOneType)
        {
            // Null gives None rather than throwing.
            if (controllerType == null)
                return ControllerTargetTypes.None;

            // Example: "PacDrive LMC-400C/1.2" becomes "pacdrive lmc-400c", then "lmc400c", which
            // IsLMCx00C matches; the helpers compare ignoring case, so lowercasing does not hide a
            // match.
            string type = controllerType.Split('/')[0].ToLower();
            type = type.Replace("pacdrive", "");
            type = type.Replace(" ", "");
            type = type.Replace("-", "");

            // Order matters: "lmc200c" fits both the x00C and the 2..C patterns and returns
            // LMCx00C because that test runs first, while only "lmc100c" is excluded there and
            // falls through to LMCx01C.
            if (IsLMCx00C(type))
                return ControllerTargetTypes.LMCx00C;
            if (IsLMCx01C(type))
                return ControllerTargetTypes.LMCx01C;
            // Prefix tests accept variant suffixes, e.g. "m221ce16r" gives M221.
            if (IsM221(type))
                return ControllerTargetTypes.M221;
            if (IsLMC058_M258(type))
                return ControllerTargetTypes.LMC058_M258;
            if (IsM241_M251(type))
                return ControllerTargetTypes.M241_251;
            // "lmc058" also fits the LMCxx8 pattern but has already returned at the previous test.
            if (IsLMCxx8(type))
                return ControllerTargetTypes.LMCxx8;

            // Exact names come last; any other text, including an empty string, gives None.
            switch (type)
            {
                case "max4": return ControllerTargetTypes.MAX4;
                case "c200": return ControllerTargetTypes.C200;
                // With exactlyOneType true, C400 and C600 stay distinct; otherwise both map to
                // C400600.
                case "c400":
                {
                    if (exactlyOneType)
                        return ControllerTargetTypes.C400;
                    return ControllerTargetTypes.C400600;
                }
                case "c600":
                {
                    return exactlyOneType?
                        ControllerTargetTypes.C600 : ControllerTargetTypes.C400600;
                }
                case "p600": return ControllerTargetTypes.P600;
            }

            return ControllerTargetTypes.None;
        }

        public static ControllerTargetTypes ParseCoDeSysV3ControllerType(int type, string id, string version)
        {
            // A null id throws ArgumentNullException rather than returning None.
            if (id == null)
                throw new System.ArgumentNullException("id", "'id' cannot be null.");

            // Identifiers compare ignoring case; any other type and id combination returns None.
            if (type == 4096 && id.Equals("1003 0082", System.StringComparison.OrdinalIgnoreCase))
                return ControllerTargetTypes.LMCx00C;
            if (type == 4096 && id.Equals("1003 009D", System.StringComparison.OrdinalIgnoreCase))
                return ControllerTargetTypes.LMCx01C;
            if (type == 4102 && id.Equals("101a 009D", System.StringComparison.OrdinalIgnoreCase))
                return ControllerTargetTypes.LMCxx8;

            return ControllerTargetTypes.None;
        }

        /// <summary>
        /// Same normalization as ParseControllerType without classification, e.g. "PacDrive
        /// C-400/x" gives "c400"; null gives an empty string.
        /// </summary>
        public static string GetControllerTypeString(string controllerType)
        {
            if(controllerType == null)
                return string.Empty;

            string type = controllerType.Split('/')[0].ToLower();
            type = type.Replace("pacdrive", "");
            type = type.Replace(" ", "");
            type = type.Replace("-", "");

            return type;
        }

        /// <summary>
        /// Every member except None has a name; None and values outside the enum give an empty
        /// string, and C200, C400, C600 and P600 append the enum name, e.g. "PacDrive C200".
        /// </summary>
        public static string GetLongControllerTypeName(ControllerTargetTypes controllerType)
        {
            switch (controllerType)
            {
                case ControllerTargetTypes.C200: return "PacDrive " + controllerType;
                case ControllerTargetTypes.C400: return "PacDrive " + controllerType;
                case ControllerTargetTypes.C600: return "PacDrive " + controllerType;
                case ControllerTargetTypes.C400600: return "PacDrive C400 / C600";
                case ControllerTargetTypes.MAX4: return "PacDrive MAx-4";
                case ControllerTargetTypes.P600: return "PacDrive " + controllerType;
                case ControllerTargetTypes.LMCx00C: return "PacDrive LMCx00C";
                case ControllerTargetTypes.LMCx01C: return "PacDrive LMCx01C";
                case ControllerTargetTypes.LMC058_M258: return "LMC058/M258";
                case ControllerTargetTypes.M221: return "M221";
                case ControllerTargetTypes.M241_251: return "M241/M251";
                case ControllerTargetTypes.LMCxx8: return "LMCxx8";
                default: return "";
            }
        }
        #endregion

        #region Private Methods

        private static bool IsLMCx00C(string hardwareTypeString)
        {
            // "." stands for exactly one character, so lmc300c and lmc600c match and the second
            // test excludes lmc100c.
            return Regex.IsMatch(hardwareTypeString, "^LMC.00C$", RegexOptions.IgnoreCase) &&
                   !Regex.IsMatch(hardwareTypeString, "^LMC100C$", RegexOptions.IgnoreCase);
        }

        private static bool IsM221(string hardwareTypeString)
        {
            return hardwareTypeString.StartsWith("M221", System.StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsLMC058_M258(string hardwareTypeString)
        {
            // Any of these four prefixes, e.g. "tm258lf42", counts as the combined LMC058/M258
            // family.
            return hardwareTypeString.StartsWith("LMC058", System.StringComparison.OrdinalIgnoreCase)
                || hardwareTypeString.StartsWith("LMC258", System.StringComparison.OrdinalIgnoreCase)
                || hardwareTypeString.StartsWith("M258", System.StringComparison.OrdinalIgnoreCase)
                || hardwareTypeString.StartsWith("TM258", System.StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsM241_M251(string hardwareTypeString)
        {
            return hardwareTypeString.StartsWith("M241", System.StringComparison.OrdinalIgnoreCase)
                || hardwareTypeString.StartsWith("M251", System.StringComparison.OrdinalIgnoreCase)
                || hardwareTypeString.StartsWith("TM241", System.StringComparison.OrdinalIgnoreCase)
                || hardwareTypeString.StartsWith("TM251", System.StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsLMCx01C(string hardwareTypeString)
        {
            // Accepts six-character names such as lmc101c or lmc212c, plus the literal normalized
            // name "lmcx01c".
            return Regex.IsMatch(hardwareTypeString, "^LMC1..C$", RegexOptions.IgnoreCase) ||
                   Regex.IsMatch(hardwareTypeString, "^LMC2..C$", RegexOptions.IgnoreCase) ||
                   Regex.IsMatch(hardwareTypeString, "^LMCx01C$", RegexOptions.IgnoreCase);
        }

        private static bool IsLMCxx8(string hardwareTypeString)
        {
            // The family exclusion keeps names like "lmc058" out even when this helper is called
            // on its own.
            return !IsLMC058_M258(hardwareTypeString) && 
                   Regex.IsMatch(hardwareTypeString, "^LMC..8$", RegexOptions.IgnoreCase);
        }
        #endregion

        #region Controller Types

        /// <summary>
        /// None is the default value 0; C400600 stands for either C400 or C600 when the exact type
        /// is not needed.
        /// </summary>
        public enum ControllerTargetTypes
        {
            None,
            MAX4,
            C200,
            C400,
            C600,
            C400600,
            P600,
            LMCx00C,
            LMCx01C,
            M241_251,
            LMC058_M258,
            M221,
            LMCxx8
        }

        #endregion

        #region Drive Types

        public enum DrivesTargetTypes
        {
            None,
            BT4DIO1,
            MC4,
            PN4,
            PS4,
            SCL,
            ISH,
            LXM62DxS,
            LXM62PS
        }

        #endregion

        #region Product Families

        public enum ProductFamily
        {
            None,
            Controller,
            Drives
        }

        #endregion

    }
}
