/*
 * Exposes the static My entry points Computer, Application, User, Forms and WebServices. Each one
 * is backed by a ThreadSafeObjectProvider that creates its object on first use on each thread.
 * Form1 reads the registry through Computer, Main starts the program with Application.Run, and
 * MySettings.Default hooks Application.Shutdown. The per-thread caching means that code on
 * different threads gets different instances.
 */
namespace ActualizaFM.My {
    
    
    [global::Microsoft.VisualBasic.HideModuleNameAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "8.0.0.0")]
    [global::Microsoft.VisualBasic.CompilerServices.StandardModuleAttribute()]
    internal sealed partial class MyProject {
        
        private static readonly ThreadSafeObjectProvider<MyComputer> m_ComputerObjectProvider = new ThreadSafeObjectProvider<MyComputer>();
        
        private static readonly ThreadSafeObjectProvider<MyApplication> m_AppObjectProvider = new ThreadSafeObjectProvider<MyApplication>();
        
        private static readonly ThreadSafeObjectProvider<global::Microsoft.VisualBasic.ApplicationServices.User> m_UserObjectProvider = new ThreadSafeObjectProvider<global::Microsoft.VisualBasic.ApplicationServices.User>();
        
        private static ThreadSafeObjectProvider<MyForms> m_MyFormsObjectProvider = new ThreadSafeObjectProvider<MyForms>();
        
        private static readonly ThreadSafeObjectProvider<MyWebServices> m_MyWebServicesObjectProvider = new ThreadSafeObjectProvider<MyWebServices>();
        
        [global::System.ComponentModel.Design.HelpKeywordAttribute("My.Computer")]
        internal static MyComputer Computer {
            [global::System.Diagnostics.DebuggerHiddenAttribute()]
            get {
                // Each thread gets its own MyComputer on first access.
                return m_ComputerObjectProvider.GetInstance;
            }
        }
        
        [global::System.ComponentModel.Design.HelpKeywordAttribute("My.Application")]
        internal static MyApplication Application {
            [global::System.Diagnostics.DebuggerHiddenAttribute()]
            get {
                // Main and MySettings.Default both reach this on the startup thread, so they share
                // one MyApplication.
                return m_AppObjectProvider.GetInstance;
            }
        }
        
        [global::System.ComponentModel.Design.HelpKeywordAttribute("My.User")]
        internal static global::Microsoft.VisualBasic.ApplicationServices.User User {
            [global::System.Diagnostics.DebuggerHiddenAttribute()]
            get {
                return m_UserObjectProvider.GetInstance;
            }
        }
        
        [global::System.ComponentModel.Design.HelpKeywordAttribute("My.Forms")]
        internal static MyForms Forms {
            [global::System.Diagnostics.DebuggerHiddenAttribute()]
            get {
                return m_MyFormsObjectProvider.GetInstance;
            }
        }
        
        [global::System.ComponentModel.Design.HelpKeywordAttribute("My.WebServices")]
        internal static MyWebServices WebServices {
            [global::System.Diagnostics.DebuggerHiddenAttribute()]
            get {
                return m_MyWebServicesObjectProvider.GetInstance;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Runtime.InteropServices.ComVisibleAttribute(false)]
        internal sealed class ThreadSafeObjectProvider<T> where T : new() {
            
            /// <summary>
            /// The slot belongs to the closed generic type and the thread, not to the provider
            /// object. Two providers of the same T on one thread therefore share a single value.
            /// </summary>
            [global::System.ThreadStatic()]
            private static T m_ThreadStaticValue;
            
            internal T GetInstance {
                [global::System.Diagnostics.DebuggerHiddenAttribute()]
                get {
                    // No lock is needed because only the owning thread can see this slot.
                    if (m_ThreadStaticValue == null) {
                        m_ThreadStaticValue = new T();
                    }
                    return m_ThreadStaticValue;
                }
            }
            
            [global::System.Diagnostics.DebuggerHiddenAttribute()]
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
            public ThreadSafeObjectProvider() {
            }
        }
    }
}
