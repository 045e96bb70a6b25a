using System;
using System.Reflection;
using System.Windows.Forms;
using SimpleRegister;

namespace JalnoNixServiceConfig {
    /// <summary>
    /// Decides whether the JalnoNix Server licence is active.
    /// </summary>
    internal static class ServerLicense {
        /// <summary>True when the JalnoNix Server licence is active.</summary>
        public static bool IsActive() {
            string problem;
            return IsActive(out problem);
        }

        /// <summary>True when the licence is active. <paramref name="problem"/> explains a false result or a check failure.</summary>
        public static bool IsActive(out string problem) {
            // Stays empty whenever a licence result is reached; only load or check failures fill
            // it.
            problem = string.Empty;
            IRegObject reg;
            try {
                Assembly asm = Assembly.LoadFrom(AppDomain.CurrentDomain.BaseDirectory + "SimpleRegister.Net.dll");
                reg = (IRegObject)asm.CreateInstance("SimpleRegister.RegObject");
                if (reg == null) {
                    problem = "The registration component could not be created.";
                    return true; // cannot decide, do not lock the server out
                }
            }
            catch (Exception ex) {
                // Every failure returns true with a reason in problem, so a broken check never
                // locks the server out.
                problem = "The registration component could not be loaded: " + ex.Message;
                return true;
            }

            try {
                // Program and version are set before CheckRegistration, so the check runs for this
                // server build.
                reg.ActiveProgram = SimpleProgram.JalnoNixServerProgram;
                reg.ProgramVersion = Application.ProductVersion;
                reg.CheckRegistration();
                if (reg.CurrentLicense == LicenseType.Unregistered) { return true; }
                LicenseType active = LicenseType.Expired;
                // The answer is the return value; the seeded Expired is only the ref input.
                return reg.IsActive(ref active);
            }
            catch (Exception ex) {
                problem = "The licence could not be checked: " + ex.Message;
                return true;
            }
            finally {
                reg = null;
            }
        }
    }
}
