/*
 * Silverlight application class that shows MainPage as the root visual at startup and, when no
 * debugger is attached, turns unhandled exceptions into a JavaScript error thrown in the hosting
 * page.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace OOB 
{ 
	public partial class App : Application 
	{ 
		/// <summary> 
		/// Create a new instance of the App object. 
		/// </summary> 
		public App() 
		{ 
			Startup += new StartupEventHandler(Application_Startup); 
			Exit += new EventHandler(Application_Exit); 
			UnhandledException += new EventHandler<ApplicationUnhandledExceptionEventArgs>(Application_UnhandledException); 
			InitializeComponent(); 
		} 

		/// <summary> 
		/// This is the Application Startup Event handler. 
		/// </summary> 
		private void Application_Startup(object sender, StartupEventArgs e) 
		{ 
			this.RootVisual = new MainPage(); 
		} 

		private void Application_Exit(object sender, EventArgs e) 
		{
		}

		private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e) 
		{ 
			if (!Debugger.IsAttached) 
			{ 
				// Marking the exception handled keeps it from being treated as fatal, and the
				// report is queued on the dispatcher instead of running inside the event.
				e.Handled = true; 
				Deployment.Current.Dispatcher.BeginInvoke(delegate { ReportErrorToDOM(e); }); 
			} 
		} 

		private void ReportErrorToDOM(ApplicationUnhandledExceptionEventArgs e) 
		{ 
			try 
			{ 
				string errorMsg = e.ExceptionObject.Message + e.ExceptionObject.StackTrace; 
				// Escapes the text for a double-quoted JavaScript literal: backslashes are doubled
				// first so later escapes stay single, and "\r\n" is replaced before "\n" and "\r"
				// so a CRLF becomes one \n, not two.
				errorMsg = errorMsg.Replace("\\", "\\\\").Replace('"', '\'').Replace("\r\n", @"\n").Replace("\n", @"\n").Replace("\r", @"\n"); 

				// Any failure while building or evaluating the script is swallowed by the empty
				// catch.
				System.Windows.Browser.HtmlPage.Window.Eval("throw new Error(\"Unhandled Error in Silverlight Application " + errorMsg + "\");"); 
			} 
			catch (Exception) 
			{ 
			} 
		} 		
	} 
}
