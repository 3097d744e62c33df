/*
 * Starts the application on a data folder given as the single argument, or "data" otherwise,
 * creating it if needed, then builds the model over file sources and runs the main form. Unhandled
 * exceptions are reported and the application exits.
 */
using System;
using System.Windows.Forms;
using System.IO;
using AddressBook.Models;

namespace AddressBook {
	static class Program {
        [STAThread]
        static void Main(string[] args) {
            AppDomain.CurrentDomain.UnhandledException += delegate(object sender,  UnhandledExceptionEventArgs e) {
                ThreadExceptionHandler.Handle((Exception)e.ExceptionObject);
				Application.Exit();
			};

            var datadir = args.Length == 1 ? args[0] : "data";
            if(! Directory.Exists(datadir)) Directory.CreateDirectory(datadir);
		    var sourceFactory = new FileSourceFactory(datadir);
            var model = new Model(sourceFactory);
            Application.EnableVisualStyles();
			Application.Run(new MainForm(model));
		}
	}
}
