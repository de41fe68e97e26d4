namespace Sage.Desktop
{
    /// <summary>
    /// Task ID and the window strategy it gets on upgrade.
    /// </summary>
    class UpgradeInfo
    {
        private string taskID;
        private string winStrategy;

        /// <summary>
        /// Keeps instances from being made without a task ID and a strategy.
        /// </summary>
        private UpgradeInfo()
        {
        }

        /// <summary>
        /// Both values are fixed here. No setters exist.
        /// </summary>
        public UpgradeInfo(string task, string strategy)
        {
            taskID = task;
            winStrategy = strategy;
        }

        /// <summary>
        /// Gets the task ID.
        /// </summary>
        public string TaskID
        {
            get { return taskID; }
        }

        /// <summary>
        /// Gets the window strategy.
        /// </summary>
        public string WinStrategy
        {
            get { return winStrategy; }
        }
    }
}
