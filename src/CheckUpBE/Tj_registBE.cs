namespace CheckUpBE
{
    /// <summary>
    /// 体检登记; AddComIds and DelComIds are comma lists of the added and removed combination ids.
    /// </summary>
    public class Tj_registBE
    {
        public int Reg_id { get; set; }
        public string AddComIds { get; set; }
        public string DelComIds { get; set; }
        public int Modify_by { get; set; }
    }
}
