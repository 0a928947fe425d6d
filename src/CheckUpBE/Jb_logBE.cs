/*
 * Holds one log entry: numeric ids for the log and operation kind, the workstation and the worker,
 * plus the worker's IP and name, and the content before and after the operation.
 */
namespace CheckUpBE
{
    /// <summary>
    /// 系统日志 (jb_log)
    /// </summary>
    public class Jb_logBE
    {
        public int Log_type_id { get; set; }
        public int Operate_type_id { get; set; }
        public int Wks_id { get; set; }
        public int Worker_id { get; set; }
        public string Worker_ip { get; set; }
        public string Worker_name { get; set; }
        public string Content_before_operate { get; set; }
        public string Content_after_operate { get; set; }
    }
}
