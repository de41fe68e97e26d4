namespace Sage.Desktop
{
    /// <summary>
    /// description of Task data.
    /// </summary>
    class DummyTask
    {
        #region Init
        /// <summary>
        /// These default to empty because UpdaterUtil.UpdateTask writes TimberlineTaskID and URL
        /// only when they differ from string.Empty. Leaving one unset keeps the config's value.
        /// </summary>
        private string _shortName	= string.Empty;
        private string _longName	= string.Empty;
        private string _tsTaskId	= string.Empty;
        private string _url			= string.Empty;
        /// <summary>
        /// Auto-properties start as null or false. UpdateTaskToReuseProcess skips a null or empty
        /// WindowStrategy but always writes Reinitialize and CacheProcess.
        /// </summary>
        public string WindowStrategy { get; set; }
        public bool Reinitialize { get; set; }
        public bool CacheProcess { get; set; }
        public string TaskID { get; set; }
        #endregion Init

        #region Properties
		/// <summary>
		/// Gets/sets the short name.
		/// </summary>
		/// <value>The short name.</value>
        public string ShortName
        {
            get { return _shortName; }
            set { _shortName = value; }
        }


		/// <summary>
		/// Gets/sets the long name.
		/// </summary>
		/// <value>The long name.</value>
        public string LongName
        {
            get { return _longName; }
            set { _longName = value; }
        }

		/// <summary>
		/// Gets/sets the timberline task ID.
		/// </summary>
		/// <value>The timberline task ID.</value>
        public string TimberlineTaskID
        {
            get { return _tsTaskId; }
            set { _tsTaskId = value; }
        }

		/// <summary>
		/// Gets/sets the URL.
		/// </summary>
		/// <value>The URL.</value>
        public string URL
        {
            get { return _url; }
            set { _url = value; }
        }

        #endregion Properties
    }
}
