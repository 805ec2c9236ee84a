namespace Taskulon.Database
{
    public class Types
    {
        /// <summary>
        /// A task's work status, and the type of a history row: the values the detail window's
        /// Start, Pause, Stop and Note buttons write.
        /// </summary>
        public enum WorkStatus
        {
            WORKING = 0,
            PAUSED = 1,
            STOPPED = 2,
            NOTE = 3
        }

        public static string StatusString(WorkStatus status)
        {
            switch (status)
            {
                case WorkStatus.WORKING:
                    return "Started";
                case WorkStatus.PAUSED:
                    return "Paused";
                case WorkStatus.STOPPED:
                    return "Stopped";
                case WorkStatus.NOTE:
                    return "Note";
                default:
                    return status.ToString();
            }
        }
    }

    /// <summary>
    /// The IDs of the default priorities that a new task list gets.
    /// </summary>
    public enum TaskPriority
    {
        High = 1,
        Normal = 2,
        Low = 3
    }
}
