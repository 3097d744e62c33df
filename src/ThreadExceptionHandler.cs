/*
 * Shows exceptions that reach the Windows Forms message loop, and any passed to Handle, in an
 * error box listing type, message, stack trace and inner exceptions.
 */
using System;
using System.Windows.Forms;

namespace AddressBook {
    public class ThreadExceptionHandler {
        public static void Register() {
            Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
        }

        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e) {
            Handle(e.Exception);
        }

        public static void Handle(Exception exception) {
            MessageBox.Show(ToString(exception), "Unhandled Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private static string ToString(Exception e) {
            // Recurses down the InnerException chain, each nested one under its own heading.
            return 
                $"{e.GetType()}\n{e.Message}\n{e.StackTrace}" +
                (e.InnerException != null ? "\n\nNested Exception :\n" + ToString(e.InnerException) : "");
        }
    }
}
