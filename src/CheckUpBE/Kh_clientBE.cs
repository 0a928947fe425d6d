/*
 * Holds a client's base record: the codes, name and mobile number, numeric ids for sex, class, use
 * state, creator and modifier, a DateTime birthday (the reason System is imported), the HIS id and
 * the outpatient number.
 */
using System;

namespace CheckUpBE
{
    /// <summary>
    /// 客户信息
    /// </summary>
    public class Kh_clientBE
    {
        public int Cid { get; set; }
        public string Ccode { get; set; }
        public string Name { get; set; }
        public int Sex_id { get; set; }
        public DateTime Birthday { get; set; }
        public string Mobile_code { get; set; }
        public int Client_class_id { get; set; }
        public int Client_use_state_id { get; set; }
        public int Create_by { get; set; }
        public int Modify_by { get; set; }
        public string HisID { get; set; }
        public string Outpatientno { get; set; }
        public string ZhiYe { get; set; }
        public string GongZuoDanWei { get; set; }
    }
}
