namespace Evberen.XO.Utility.Defines
{
    /// <summary>
    /// Communication related defines now native within the Utility.
    /// </summary>
    public class Communication
    {
        /// <summary>
        /// Get the default IP address of the controller.
        /// </summary>
        public static string DefaultIpAddress
        {
            // Factory network defaults for the controller, returned as dotted-quad strings.
            get { return "203.0.113.10"; }
        }

        /// <summary>
        /// Get the default modem IP address of the controller.
        /// </summary>
        public static string ModemIpAddress
        {
            get { return "203.0.113.20"; }
        }

        /// <summary>
        /// Get the default subnet mask of the controller.
        /// </summary>
        public static string DefaultSubnetMask
        {
            // This is a /16 mask, so the default and modem addresses fall in the same subnet.
            get { return "255.255.0.0"; }
        }

        /// <summary>
        /// Get the default gateway of the controller.
        /// </summary>
        public static string DefaultGateway
        {
            get { return "0.0.0.0"; }
        }

    }
}
