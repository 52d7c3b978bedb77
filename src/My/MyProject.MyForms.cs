/*
 * Gives My.Forms.Form1 a default Form1 instance that is created on first read. It is created again
 * on a later read once it has been disposed, and it can be cleared only by assigning null. Reads
 * go through Create__Instance__, which keeps a per-thread table of the form types under
 * construction. That table turns a form that reads its own default instance during construction
 * into an InvalidOperationException instead of endless recursion. MyForms itself comes from a
 * per-thread provider in MyProject, so each thread sees its own default form.
 */
namespace ActualizaFM.My {
    
    
    internal sealed partial class MyProject {
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::Microsoft.VisualBasic.MyGroupCollectionAttribute("System.Windows.Forms.Form", "Create__Instance__", "Dispose__Instance__", "My.MyProject.Forms")]
        internal sealed class MyForms {
            
            /// <summary>
            /// Null until Form1 is first read, and null again after Form1 is set to null.
            /// </summary>
            public global::ActualizaFM.Form1 m_Form1;
            
            /// <summary>
            /// Because the table is per thread, a form being built on one thread never blocks
            /// another thread from creating the same type.
            /// </summary>
            [global::System.ThreadStatic()]
            private static global::System.Collections.Hashtable m_FormBeingCreated;
            
            public global::ActualizaFM.Form1 Form1 {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                get {
                    // Each read passes through the helper, so a disposed form is replaced by a new
                    // one on the next access.
                    m_Form1 = Create__Instance__(m_Form1);
                    return m_Form1;
                }
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
                set {
                    // Assigning the current value, including null when nothing exists, changes
                    // nothing; any other non-null value is rejected.
                    if (value == m_Form1) {
                        return;
                    }
                    if (value != null) {
                        throw new global::System.ArgumentException("Property can only be set to Nothing");
                    }
                    this.Dispose__Instance__(ref m_Form1);
                }
            }
            
            [global::System.Diagnostics.DebuggerHiddenAttribute()]
            private static T Create__Instance__<T>(T Instance) where T : global::System.Windows.Forms.Form, new() {
                // An existing form is returned only if it is not disposed.
                if ((Instance == null) || Instance.IsDisposed) {
                    if ((m_FormBeingCreated != null)) {
                        if (m_FormBeingCreated.ContainsKey(typeof(T))) {
                            throw new global::System.InvalidOperationException(global::Microsoft.VisualBasic.CompilerServices.Utils.GetResourceString("WinForms_RecursiveFormCreate"));
                        }
                    }
                    else {
                        m_FormBeingCreated = new global::System.Collections.Hashtable();
                    }
                    // If Form1's constructor read My.Forms.Form1, the nested call would find
                    // typeof(Form1) already in the table and throw. Without the table, it would
                    // recurse without end.
                    m_FormBeingCreated.Add(typeof(T), null);
                    try {
                        try {
                            // A constructor exception can arrive wrapped in
                            // TargetInvocationException when the object is created through the
                            // generic new() constraint.
                            return new T();
                        }
                        catch (global::System.Reflection.TargetInvocationException ex) 
                        when (SetProjectError(ex) && ex.InnerException != null) {
                            throw new global::System.InvalidOperationException(global::Microsoft.VisualBasic.CompilerServices.Utils.GetResourceString("WinForms_SeeInnerException", new string[] {
                                    ex.InnerException.Message}), ex.InnerException);
                        }
                    }
                    finally {
                        // The type is removed even when construction throws, so a later attempt is
                        // not reported as recursive.
                        m_FormBeingCreated.Remove(typeof(T));
                    }
                }
                else {
                    return Instance;
                }
            }
            
            private static bool SetProjectError(global::System.Exception exception) {
                global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(exception);
                return true;
            }
            
            [global::System.Diagnostics.DebuggerHiddenAttribute()]
            private void Dispose__Instance__<T>(ref T instance) where T : global::System.Windows.Forms.Form {
                // This is reached only with a non-null field, because the setter returns early
                // when both values are null.
                instance.Dispose();
                instance = null;
            }
            
            [global::System.Diagnostics.DebuggerHiddenAttribute()]
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
            public MyForms() {
            }
            
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
            public override bool Equals(object o) {
                return base.Equals(o);
            }
            
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
            public override int GetHashCode() {
                return base.GetHashCode();
            }
            
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
            internal new global::System.Type GetType() {
                return typeof(MyForms);
            }
            
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
            public override string ToString() {
                return base.ToString();
            }
        }
    }
}
