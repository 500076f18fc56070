using System;
using System.IO;

namespace Logging
{
	/// <remarks>
	/// Class name: Log
	/// Class for logging information to a file.
	/// Contains methods to log as well as various configuration options.
	/// </remarks>
	public class Log
	{
		/// <remarks>
		/// Variable name: logWriter (implements StreamWriter)
		/// Stream used to do the logging.
		/// </remarks>
		private static StreamWriter logWriter;

		/// <remarks>
		/// Variable name: logLock (object)
		/// Lock taken around every use of logWriter, which a reopen replaces.
		/// </remarks>
		private static object logLock = new object();
		
		/// <remarks>
		/// Variable name: logLevel (int)
		/// Configuration option exposed through the Level property.
		/// </remarks>
		private static int logLevel;

		/// <remarks>
		/// Variable name: callCounter (int)
		/// Count of the number of times the log's been written to.
		/// used to periodically reopen the file to ensure we don't get
		/// zero length files, corruption
		/// </remarks>
		private static int callCounter;

		/// <remarks>
		/// Variable name: strPrefix (string)
		/// string for the file name of the log. 
		/// </remarks>
		private static string strPrefix;

		/// <remarks>
		/// Property name: Level
		/// Gets or sets the log level.
		/// </remarks>
		public int Level
		{
			get
			{
				return logLevel;
			}
			set
			{
				// The field is static, so every instance shares one level.
				logLevel = value;
			}
		}
		
		#region Constructors

		/// <remarks>
		/// Constructor name: Log
		/// Class constructor
		/// </remarks>
		public Log()
		{
		}

		/// <remarks>
		/// Static constructor name: Log
		/// Static Class constructor
		/// Performs functionality for the static constructor of the Log class
		/// </remarks>
		static Log() 
		{
			callCounter = 0;
			strPrefix = "pg_";
			try
			{
				callCounter = 0;
				// If opening fails, logWriter stays null and every Write returns without logging.
				logWriter = new System.IO.StreamWriter ("c:\\pg_IEAdIn_install.log", true);
				logWriter.AutoFlush = true;
			}
			catch{}

		}
		
		#endregion		

		#region logging methods

		/// <remarks>
		/// Method name: Write 
		/// Writes a message of the specified category to the log.
		/// Includes timestamp info.
		/// </remarks> 
		/// <param name="category">string - the log category</param>
		/// <param name="message">string - the log message</param>
		public static void Write (string category, string message)
		{
			try
			{
				System.DateTime dt = System.DateTime.Now;
				// The category is always exactly seven characters, padded or cut. For example,
				// "Err" becomes "Err    " and "Installer" becomes "Install". A null category
				// throws, and nothing is written.
				String sTxt = String.Format("{0}:{1} {2} \r\n",dt.ToString(),category.PadRight(7,' ').Substring(0,7),message);
			
				// Somehow this file variable has become null, so make sure you
				// don't get a null reference exception
				if(logWriter == null)
					return;
				// The lock is taken on logLock, not on logWriter, because logWriter is replaced
				// during a reopen and every thread must wait on the same object.
				System.Threading.Monitor.Enter(logLock);
				try
				{
					logWriter.Write(sTxt);
					callCounter ++;
					// The file is reopened on the 5001st write, after which the counter starts
					// again from zero.
					if(callCounter > 5000)
					{
						try
						{
							logWriter.Flush();
							logWriter.Close();
						}
						catch{}

						try
						{
							callCounter = 0;
							// The file is opened in append mode, so reopening keeps the earlier
							// entries.
							logWriter = new System.IO.StreamWriter ("c:\\pg_IEAdIn_install.log", true);
							logWriter.AutoFlush = true;
							logWriter.WriteLine(" ... continued from previous file \r\n");
						}
						catch{}
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(logLock);
				}
			}
			catch{}
		}
		
		/// <remarks>
		/// Method name: Write 
		/// Writes a message to the log.
		/// An empty category is used.
		/// Includes timestamp info.
		/// </remarks> 
		/// <param name="message">string - the log message</param>
		public static void Write (string message)
		{
			// An empty category is logged as seven spaces.
			Log.Write ("", message);
		}
		
		/// <remarks>
		/// Method name: Write 
		/// Writes the caught exception to the log file, replacing its contents.
		/// </remarks> 
		/// <param name="caught">Exception - the exception that was caught</param>
		public static void Write (Exception caught)
		{
			try
			{
				if (caught is System.Threading.ThreadAbortException)
				{
					// don't want any error handling on a threadabort
					// probably an application exit
					return;
				}
				string strTempTrace = "";
				if (caught.StackTrace != null) 
				{
					strTempTrace = caught.StackTrace.Split('\n')[0];
					strTempTrace.Trim().Split(" (".ToCharArray())[1].ToString();
				}
							
				string curFile = @"c:\pg_IEAdIn_install.log";
				lock (logLock)
				{
					// logWriter holds the log open, so it is closed first and reopened in append mode
					// after.
					if (logWriter != null)
						logWriter.Close();
					// This writer does not append, so it overwrites the whole log. Any failure here is
					// swallowed.
					StreamWriter sw = new StreamWriter (curFile);
					using (sw)
					{
						sw.WriteLine (caught.ToString ());
					}
					logWriter = new System.IO.StreamWriter (curFile, true);
					logWriter.AutoFlush = true;
				}
			}
			catch{}
		}	
		#endregion
	} 
}
