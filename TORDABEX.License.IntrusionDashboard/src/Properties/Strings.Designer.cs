namespace TORDABEX.License.IntrusionDashboard.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up the licence labels in Strings.resx.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("TORDABEX.License.IntrusionDashboard.Properties.Strings", typeof(Strings).Assembly);
                }
                return resourceMan;
            }
        }
    }
}
