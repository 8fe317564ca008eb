/*
 * Tells from the running Windows kernel version whether the system is Windows Vista or later.
 */
namespace Evberen.XO.Utility.SystemInteraction
{
    #region Namespaces.

    using System;

    #endregion


    /// <summary>
    /// Contains informations about the used operation system.
    /// </summary>
    public class OperationSystemInformation
    {
        /// <summary>
        /// Gets a value indicating whether the used operation system is higher or equal to Windows Vista.
        /// </summary>
        /// <value>
        /// <c>true</c> if the used operation system is higher or equal to Windows Vista; otherwise, <c>false</c>.
        /// </value>
        public static bool IsHigherOrEqualWindowsVista
        {
            get
            {
                // Vista is NT 6.0, so any major version of 6 or above counts, for example 6.1 or
                // 10.0, while 5.1 does not.
                return Environment.OSVersion.Version.Major >= 6;
            }
        }
    }
}
