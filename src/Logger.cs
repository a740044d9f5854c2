using System;
using System.IO;
using System.Windows.Forms;

namespace BrivaTia
{   
    /// <summary>
    /// Allows simple logging of events which are performed while a software system is running.
    /// </summary>	
    public class Logger
    {
        /// <summary>
        /// The singleton log instance.
        /// </summary>
        public static Logger Instance {
            get {
                return m_LogObj;
            }
        }
        /// <summary>
        /// The config file is read and logging starts here, once, when the Logger type is first
        /// used.
        /// </summary>
        private static readonly Logger m_LogObj = new Logger();
        
        /// <summary>
        /// Indicates whether the log has been initialized.
        /// </summary>
        private bool m_IsInitialized;
        
        /// <summary>
        /// Synchronization object for access to the log object.
        /// </summary>
        private readonly Object m_AccessSync;
        /// <summary>
        /// The writer object used to write the log text to the log file.
        /// </summary>
        private StreamWriter m_Writer;
        /// <summary>
        /// The current log level.
        /// </summary>
        private Step m_Level;
        
        /// <summary>
        /// Constructor, singleton design pattern, only the static Logger.Instance may call the constructor.
        /// </summary>
        private Logger( )
        {			
            m_AccessSync = new Object();
            // Until a config file with a logfile entry is read, no writer exists, so Write outputs
            // nothing at any level.
            m_Level= Step.Fifth;
            lock( m_AccessSync )
            {
                // try to read config file
                try {

                    // The working directory is tried first; if opening fails there, the reader
                    // stays null and the executable's directory is tried next.
                    StreamReader reader= null;
                    try {                       
                        reader = new StreamReader("sequenza.cfg");
                    }  catch {
                        
                    }

                    if( reader == null ) {
                        string fileName= Path.GetDirectoryName( Application.ExecutablePath );
                        // If this open also throws, the outer catch swallows it and the logger
                        // stays uninitialized.
                        reader= new StreamReader( fileName+"\\sequenza.cfg");
                    }

                    string line;
                    string logFile= null;
                    bool append= true;
                    // This level applies when the config has no usable loglevel entry.
                    Step logLevel= Step.Second;

                    while( (line= reader.ReadLine() ) != null ) {
                        string[] parameters= line.Split('=');
                        // Only lines with exactly one '=' count, so a value that itself contains
                        // '=' is skipped.
                        if( parameters.Length==2 ) {
                            if( parameters[0].Trim() == "logfile" ) {
                                logFile= parameters[1].Trim();                            
                            } else if ( parameters[0].Trim() == "loglevel" ) {
                                try {
                                    // An unknown level name throws and is ignored, so the earlier
                                    // value is kept.
                                    logLevel= LevelFromString(parameters[1].Trim());                                                                                                
                                } catch {
                                }
                            } else if( parameters[0].Trim() == "logappend" ) {
                                try {
                                    // Convert.ToBoolean accepts only "true" or "false" in any
                                    // case; anything else leaves append as it was.
                                    append= System.Convert.ToBoolean(parameters[1].Trim());                                                
                                } catch {
                                }
                            }
                        }
                    }

                    // Without a logfile entry, logging is never started, whatever the other
                    // settings say.
                    if( logFile != null ) {
                        // perform initialization
                        Start( logLevel, logFile, append);
                    }

                } catch  {
                    
                }
            }
        }
        
        /// <summary>
        /// Destructor if object of this class is destroyed, closes log file if open.
        /// </summary>
        ~Logger( )
        {
            lock( m_AccessSync )
            {			
                if( m_IsInitialized ) {                    
                    Shutdown();
                }
            }
        }   

        private Step LevelFromString( string levelStr ) {
            // Level names are matched after trimming and in any case, so "Warning" and "WARNING"
            // both give Step.Third.
            string s= levelStr.Trim().ToLower();
            switch( s ) {
                case "debug":
                    return Step.First;                    
                case "info":
                    return Step.Second;                   
                case "warning":
                    return Step.Third;
                case "error":
                    return Step.Fourth;                    
                case "fatal":
                    return Step.Fifth;

            }
            throw new Exception("Unknown log level"+levelStr);
        }

        /// <summary>
        /// Returns string embedding for verbosity level.
        /// </summary>
        /// <param name="level">
        /// Verbosity level for which to retrieve embedding.
        /// </param>
        private string LevelToString( Step level )
        {
            switch ( level )    
            {
                case Step.First:		return "debug";		
                case Step.Second:		return "info";			
                // Warning and higher severities are printed in upper case so they stand out in the
                // file.
                case Step.Third:		return "WARNING";		
                case Step.Fourth:		return "ERROR";
                case Step.Fifth:		return "FATAL";
                default:				throw new Exception("Unknown log level.");
            }
        }
        
        /// <summary>
        /// Initializes the log file. Must be the first call to append data to the log file.
        /// </summary>
        /// <param name="level">The log level.</param>
        /// <param name="fileName">The path name of the log file.</param>
        /// <param name="append">
        /// If true, the log file will be appended to, otherwise it is overwritten.
        /// </param>
        public void Start( Step level, string fileName, bool append )
        {
            lock( m_AccessSync )
            {
                if( m_IsInitialized )
                {					
                    // A second Start closes the current file before opening the new one, so only
                    // one writer is ever open.
                    Shutdown();                    
                }                
                m_Level= level;
                SetupFileLog( fileName, append );
                // This line is logged at Step.Second and passes the filter only if the new level
                // is First or Second. For example, level "warning" leaves it out.
                Write("Logging started with log level: " + LevelToString(level), Step.Second);
            }
        }
        /// <summary>
        /// Logs a text using the given verbosity level.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <param name="level">The selected verbosity level.</param>
        public void Write( string text, Step level )
        {              
            // do not log for level below lower bound of severity range that is logged,
            // hence filter here already                                
            if( level >= m_Level ) {                                
                // The filter depends on the Step order First < Second < Third < Fourth < Fifth,
                // with higher meaning more severe.
                lock( m_AccessSync )
                {					
                    // If the file could not be opened, messages are silently dropped.
                    if( m_IsInitialized ) {                        
                        string s= string.Concat( new string[] {                                      
					        System.DateTime.Now.ToLongTimeString(), " : ", LevelToString(level),
                            " : ", text });
                        m_Writer.WriteLine(s);
                        // Each line is flushed right away, so the file stays complete up to the
                        // last message if the process ends abruptly.
                        m_Writer.Flush();
                    }
                }
            }		
        }
        
        /// <summary>
        /// Shut down logging.
        /// </summary>
        private void Shutdown( )
        {
            try {
                // Errors on close are ignored, and the flag is cleared either way, so later writes
                // are skipped.
                m_Writer.Close();
            } catch {}
            m_IsInitialized = false;
        }
        /// <summary>
        /// Initializes logging to file.
        /// </summary>
        /// <param name="fileName">
        /// Path name of the log file.
        /// </param>
        /// <param name="append">
        /// If true, the log file will be appended to, otherwise it is overwritten.
        /// </param>
        private void SetupFileLog( string fileName, bool append )
        {				
            try {				
                m_Writer = new StreamWriter(fileName, append);
                // The flag is set only after the writer exists, so Write never uses a null writer.
                m_IsInitialized = true;				
            } catch {
            }
        }        
    }
}
