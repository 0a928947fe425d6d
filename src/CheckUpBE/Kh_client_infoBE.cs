/*
 * Holds a client's further details: identity card, passport and address as text, and the group,
 * country, nation and marriage as numeric ids.
 */
namespace CheckUpBE
{
    /// <summary>
    /// 客户详细信息
    /// </summary>
    public class Kh_client_infoBE
    {
        public string Identity_card { get; set; }
        public string Passport { get; set; }
        public string Address { get; set; }
        public int Group_id { get; set; }
        public int Country_type_id { get; set; }
        public int Nation_type_id { get; set; }
        public int Marriage_type_id { get; set; }
    }
}
