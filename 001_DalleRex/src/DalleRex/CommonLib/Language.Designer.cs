namespace DalleRex.CommonLib {
    using System;
    using System.Reflection;
    
    internal partial class Language {

            /// <summary>
            ///   Looks up a localized string similar to Checking...
            /// </summary>
            internal System.String srChecking {
                get {
                    return ResourceManager.GetString("srChecking");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Clearing Up...
            /// </summary>
            internal System.String srClearUp {
                get {
                    return ResourceManager.GetString("srClearUp");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Clearing Memory...
            /// </summary>
            internal System.String srClearMemory {
                get {
                    return ResourceManager.GetString("srClearMemory");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Backing Up...
            /// </summary>
            internal System.String srBackUp {
                get {
                    return ResourceManager.GetString("srBackUp");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Creating Restore...
            /// </summary>
            internal System.String srCreateRestore {
                get {
                    return ResourceManager.GetString("srCreateRestore");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Deleting...
            /// </summary>
            internal System.String srDelete {
                get {
                    return ResourceManager.GetString("srDelete");
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Error : {0}.
            /// </summary>
            internal System.String SrError {
                get {
                    return ResourceManager.GetString("srError");
                }
            }
            }
}
