/*
 * MyProject hands out the application-wide My objects (Computer, Application, User, Forms,
 * WebServices), each created lazily on first read and then reused. Every accessor goes through a
 * ThreadSafeObjectProvider, which keeps its value in a thread-static slot, so each thread gets and
 * keeps its own instance. MyForms holds one default instance per form type: its getters recreate a
 * form that is null or disposed, and its setters accept only null, which disposes and clears the
 * form. A per-thread table of form types under construction makes a constructor that reads its own
 * form's default property fail fast instead of recursing.
 */
namespace JalnoNixServiceConfig.My
{
    [global::Microsoft.VisualBasic.HideModuleName]
    [global::System.CodeDom.Compiler.GeneratedCode("MyTemplate", "11.0.0.0")]
    internal static class MyProject
    {
        [global::System.ComponentModel.Design.HelpKeyword("My.Computer")]
        internal static MyComputer Computer
        {
            [global::System.Diagnostics.DebuggerHidden]
            get { return m_ComputerObjectProvider.GetInstance; }
        }

        [global::System.ComponentModel.Design.HelpKeyword("My.Application")]
        internal static MyApplication Application
        {
            [global::System.Diagnostics.DebuggerHidden]
            get { return m_AppObjectProvider.GetInstance; }
        }

        [global::System.ComponentModel.Design.HelpKeyword("My.User")]
        internal static global::Microsoft.VisualBasic.ApplicationServices.User User
        {
            [global::System.Diagnostics.DebuggerHidden]
            get { return m_UserObjectProvider.GetInstance; }
        }

        [global::System.ComponentModel.Design.HelpKeyword("My.Forms")]
        internal static MyForms Forms
        {
            [global::System.Diagnostics.DebuggerHidden]
            get { return m_MyFormsObjectProvider.GetInstance; }
        }

        [global::System.ComponentModel.Design.HelpKeyword("My.WebServices")]
        internal static MyWebServices WebServices
        {
            [global::System.Diagnostics.DebuggerHidden]
            get { return m_MyWebServicesObjectProvider.GetInstance; }
        }

        /// <summary>
        /// Each provider keeps its value per thread, so two threads reading the same property get
        /// two distinct objects, and neither sees objects created on the other.
        /// </summary>
        private static readonly ThreadSafeObjectProvider<MyComputer> m_ComputerObjectProvider = new ThreadSafeObjectProvider<MyComputer>();
        private static readonly ThreadSafeObjectProvider<MyApplication> m_AppObjectProvider = new ThreadSafeObjectProvider<MyApplication>();
        private static readonly ThreadSafeObjectProvider<global::Microsoft.VisualBasic.ApplicationServices.User> m_UserObjectProvider = new ThreadSafeObjectProvider<global::Microsoft.VisualBasic.ApplicationServices.User>();
        private static ThreadSafeObjectProvider<MyForms> m_MyFormsObjectProvider = new ThreadSafeObjectProvider<MyForms>();
        private static readonly ThreadSafeObjectProvider<MyWebServices> m_MyWebServicesObjectProvider = new ThreadSafeObjectProvider<MyWebServices>();

        /// <summary>
        /// Every form property below follows one pattern: the getter goes through
        /// Create__Instance__ and the setter through Dispose__Instance__. The instance itself is
        /// per thread because it comes from m_MyFormsObjectProvider.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::Microsoft.VisualBasic.MyGroupCollection("System.Windows.Forms.Form", "Create__Instance__", "Dispose__Instance__", "My.MyProject.Forms")]
        internal sealed class MyForms
        {
            /// <summary>
            /// The backing fields hold the current default form or null. The getters overwrite
            /// them, so a stale disposed reference never outlives the next read.
            /// </summary>
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            public global::JalnoNixServiceConfig.FormEmail m_FormEmail;

            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            public global::JalnoNixServiceConfig.FormMain m_FormMain;

            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            public global::JalnoNixServiceConfig.ServiceStartupMode m_ServiceStartupMode;

            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            public global::JalnoNixServiceConfig.UsernamePassword m_UsernamePassword;

            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            public global::JalnoNixServiceConfig.WebServiceUrl m_WebServiceUrl;

            /// <summary>
            /// Holds, for the current thread only, the form types whose constructors are running
            /// right now. It is created on first need and its keys are removed again in a finally
            /// block.
            /// </summary>
            [global::System.ThreadStatic]
            private static global::System.Collections.Hashtable m_FormBeingCreated;

            public global::JalnoNixServiceConfig.FormEmail FormEmail
            {
                [global::System.Diagnostics.DebuggerHidden]
                get
                {
                    // Storing the result back means a form that was closed and disposed is
                    // replaced by a fresh one on the next read, while a live form is returned
                    // unchanged.
                    m_FormEmail = Create__Instance__(m_FormEmail);
                    return m_FormEmail;
                }
                [global::System.Diagnostics.DebuggerHidden]
                set
                {
                    // Assigning the current reference is a no-op. This includes assigning null
                    // when the field is already null, which keeps Dispose__Instance__ from being
                    // called on a null form.
                    if (ReferenceEquals(value, m_FormEmail))
                        return;
                    // Only null may be assigned. A different live form is rejected rather than
                    // adopted as the default instance.
                    if (value != null)
                        throw new global::System.ArgumentException("Property can only be set to Nothing");
                    // Reaching here means the field is non-null and the value is null: the form is
                    // disposed and the field cleared, so the next get builds a new one.
                    Dispose__Instance__(ref m_FormEmail);
                }
            }

            /// <summary>
            /// Same create-on-read and dispose-on-null rules as FormEmail, for FormMain.
            /// </summary>
            public global::JalnoNixServiceConfig.FormMain FormMain
            {
                [global::System.Diagnostics.DebuggerHidden]
                get
                {
                    m_FormMain = Create__Instance__(m_FormMain);
                    return m_FormMain;
                }
                [global::System.Diagnostics.DebuggerHidden]
                set
                {
                    if (ReferenceEquals(value, m_FormMain))
                        return;
                    if (value != null)
                        throw new global::System.ArgumentException("Property can only be set to Nothing");
                    Dispose__Instance__(ref m_FormMain);
                }
            }

            /// <summary>
            /// Same pattern, for ServiceStartupMode.
            /// </summary>
            public global::JalnoNixServiceConfig.ServiceStartupMode ServiceStartupMode
            {
                [global::System.Diagnostics.DebuggerHidden]
                get
                {
                    m_ServiceStartupMode = Create__Instance__(m_ServiceStartupMode);
                    return m_ServiceStartupMode;
                }
                [global::System.Diagnostics.DebuggerHidden]
                set
                {
                    if (ReferenceEquals(value, m_ServiceStartupMode))
                        return;
                    if (value != null)
                        throw new global::System.ArgumentException("Property can only be set to Nothing");
                    Dispose__Instance__(ref m_ServiceStartupMode);
                }
            }

            /// <summary>
            /// Same pattern, for UsernamePassword.
            /// </summary>
            public global::JalnoNixServiceConfig.UsernamePassword UsernamePassword
            {
                [global::System.Diagnostics.DebuggerHidden]
                get
                {
                    m_UsernamePassword = Create__Instance__(m_UsernamePassword);
                    return m_UsernamePassword;
                }
                [global::System.Diagnostics.DebuggerHidden]
                set
                {
                    if (ReferenceEquals(value, m_UsernamePassword))
                        return;
                    if (value != null)
                        throw new global::System.ArgumentException("Property can only be set to Nothing");
                    Dispose__Instance__(ref m_UsernamePassword);
                }
            }

            /// <summary>
            /// Same pattern, for WebServiceUrl.
            /// </summary>
            public global::JalnoNixServiceConfig.WebServiceUrl WebServiceUrl
            {
                [global::System.Diagnostics.DebuggerHidden]
                get
                {
                    m_WebServiceUrl = Create__Instance__(m_WebServiceUrl);
                    return m_WebServiceUrl;
                }
                [global::System.Diagnostics.DebuggerHidden]
                set
                {
                    if (ReferenceEquals(value, m_WebServiceUrl))
                        return;
                    if (value != null)
                        throw new global::System.ArgumentException("Property can only be set to Nothing");
                    Dispose__Instance__(ref m_WebServiceUrl);
                }
            }

            /// <summary>
            /// Returns Instance if it is a live form; otherwise constructs a new T. T is recorded
            /// in m_FormBeingCreated for the duration of the constructor.
            /// </summary>
            [global::System.Diagnostics.DebuggerHidden]
            private static T Create__Instance__<T>(T Instance) where T : global::System.Windows.Forms.Form, new()
            {
                // A disposed form counts as absent, so closing a form does not leave the property
                // returning an unusable object.
                if (Instance == null || Instance.IsDisposed)
                {
                    // The table exists only after some form has been created on this thread; a
                    // first call takes the else branch.
                    if (m_FormBeingCreated != null)
                    {
                        // Finding T here means T's constructor is still running on this thread and
                        // has read the same property again. Without this check that read would
                        // start another constructor, and so on without end.
                        if (m_FormBeingCreated.ContainsKey(typeof(T)))
                            throw new global::System.InvalidOperationException(global::Microsoft.VisualBasic.CompilerServices.Utils.GetResourceString("WinForms_RecursiveFormCreate"));
                    }
                    else
                    {
                        m_FormBeingCreated = new global::System.Collections.Hashtable();
                    }
                    // Hashtable.Add would throw on a duplicate key; the check above means T is
                    // never already present at this point.
                    m_FormBeingCreated.Add(typeof(T), null);
                    try
                    {
                        // A new() constraint constructs through reflection, so an exception from
                        // the form's constructor arrives wrapped in TargetInvocationException.
                        return new T();
                    }
                    catch (global::System.Reflection.TargetInvocationException ex) when (ex.InnerException != null)
                    {
                        // Unwraps the constructor's exception into an InvalidOperationException
                        // that carries the inner message and keeps the original as InnerException.
                        throw new global::System.InvalidOperationException(global::Microsoft.VisualBasic.CompilerServices.Utils.GetResourceString("WinForms_SeeInnerException", ex.InnerException.Message), ex.InnerException);
                    }
                    finally
                    {
                        // Runs on success and on failure alike. If a failed construction left T in
                        // the table, every later read on this thread would be refused as
                        // recursive.
                        m_FormBeingCreated.Remove(typeof(T));
                    }
                }
                // A live existing form is returned as is, with no table bookkeeping.
                return Instance;
            }

            /// <summary>
            /// Disposes the form and then clears the caller's field through ref. It needs a
            /// non-null instance, which the setters guarantee.
            /// </summary>
            [global::System.Diagnostics.DebuggerHidden]
            private void Dispose__Instance__<T>(ref T instance) where T : global::System.Windows.Forms.Form
            {
                instance.Dispose();
                instance = default(T);
            }

            [global::System.Diagnostics.DebuggerHidden]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            public MyForms()
            {
            }

            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            public override bool Equals(object o)
            {
                return base.Equals(o);
            }

            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            /// <summary>
            /// Hides object.GetType with new; since the class is sealed the result matches the
            /// runtime type.
            /// </summary>
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            internal new global::System.Type GetType()
            {
                return typeof(MyForms);
            }

            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            public override string ToString()
            {
                return base.ToString();
            }
        }

        /// <summary>
        /// Same create/dispose shape as MyForms for client proxy types, but without the disposed
        /// check or the recursion guard.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::Microsoft.VisualBasic.MyGroupCollection("System.Web.Services.Protocols.SoapHttpClientProtocol", "Create__Instance__", "Dispose__Instance__", "")]
        internal sealed class MyWebServices
        {
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            [global::System.Diagnostics.DebuggerHidden]
            public override bool Equals(object o)
            {
                return base.Equals(o);
            }

            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            [global::System.Diagnostics.DebuggerHidden]
            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            [global::System.Diagnostics.DebuggerHidden]
            internal new global::System.Type GetType()
            {
                return typeof(MyWebServices);
            }

            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            [global::System.Diagnostics.DebuggerHidden]
            public override string ToString()
            {
                return base.ToString();
            }

            /// <summary>
            /// Creates T only when the stored instance is null; any non-null instance is returned
            /// unchanged.
            /// </summary>
            [global::System.Diagnostics.DebuggerHidden]
            private static T Create__Instance__<T>(T instance) where T : new()
            {
                if (instance == null)
                    return new T();
                return instance;
            }

            /// <summary>
            /// Only drops the reference; unlike the forms version, nothing is disposed here.
            /// </summary>
            [global::System.Diagnostics.DebuggerHidden]
            private void Dispose__Instance__<T>(ref T instance)
            {
                instance = default(T);
            }

            [global::System.Diagnostics.DebuggerHidden]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            public MyWebServices()
            {
            }
        }

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        [global::System.Runtime.InteropServices.ComVisible(false)]
        internal sealed class ThreadSafeObjectProvider<T> where T : new()
        {
            /// <summary>
            /// ThreadStatic gives one slot per closed generic type per thread; every provider with
            /// the same T shares this slot, and each new thread starts with the default value.
            /// </summary>
            [global::System.ThreadStatic]
            private static T m_ThreadStaticValue;

            internal T GetInstance
            {
                [global::System.Diagnostics.DebuggerHidden]
                get
                {
                    // Needs no lock: only the current thread can see its own slot, so
                    // check-then-create cannot race. A thread's first read creates the value and
                    // later reads on that thread return it.
                    if (m_ThreadStaticValue == null)
                        m_ThreadStaticValue = new T();
                    return m_ThreadStaticValue;
                }
            }

            [global::System.Diagnostics.DebuggerHidden]
            [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
            public ThreadSafeObjectProvider()
            {
            }
        }
    }
}
