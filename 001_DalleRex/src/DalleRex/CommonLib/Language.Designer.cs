namespace DalleRex.CommonLib {
    using System;
    using System.Reflection;
    
    internal class Language {
        
        private System.Resources.ResourceManager resourceMan;
        
        internal Language() {
            this.resourceMan = new System.Resources.ResourceManager("DalleRex.CommonLib.Language", Assembly.GetExecutingAssembly());
        }
        
        internal System.Resources.ResourceManager ResourceManager {
            get {
                return this.resourceMan;
            }
        }

            /// <summary>
            ///   Looks up a localized string similar to Checking...
            /// </summary>
            internal System.String srChecking {
                get {
                    return this.resourceMan.GetString("srChecking");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Clearing Up...
            /// </summary>
            internal System.String srClearUp {
                get {
                    return this.resourceMan.GetString("srClearUp");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Clearing Memory...
            /// </summary>
            internal System.String srClearMemory {
                get {
                    return this.resourceMan.GetString("srClearMemory");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Backing Up...
            /// </summary>
            internal System.String srBackUp {
                get {
                    return this.resourceMan.GetString("srBackUp");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Creating Restore...
            /// </summary>
            internal System.String srCreateRestore {
                get {
                    return this.resourceMan.GetString("srCreateRestore");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Deleting...
            /// </summary>
            internal System.String srDelete {
                get {
                    return this.resourceMan.GetString("srDelete");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Error : {0}.
            /// </summary>
            internal System.String SrError {
                get {
                    return this.resourceMan.GetString("SrError");
                }
            }
            }
}
