/*
 * Holds, as plain properties, the data an order was sent with: request type and operation mode,
 * creation time, the person's code, id card, name, phone, sex, birthday, age, nation, marriage,
 * country and address, the group, unit and department, the barcodes, the examination type and its
 * creator.
 */
namespace CheckUpBE
{
    /// <summary>
    /// 申请单发送记录 (INTERFACE_SEND_ERROR): what an order was built from, kept for a resend.
    /// </summary>
    public class Interface_Send_ErrorBE
    {
        public string request_Type { get; set; }
        public string operation_mode { get; set; }
        public string create_time { get; set; }
        public string ccode { get; set; }
        public string sfz { get; set; }
        public string name { get; set; }
        public string phone { get; set; }
        public string sex_id { get; set; }
        public string sex_name { get; set; }
        public string birthday { get; set; }
        public string age { get; set; }
        public string nation_type_code { get; set; }
        public string marriage_code { get; set; }
        public string country_code { get; set; }
        public string country_name { get; set; }
        public string address { get; set; }
        public string groupcode { get; set; }
        public string groupname { get; set; }
        public string com_code { get; set; }
        public string com_name { get; set; }
        public string com_ks_code { get; set; }
        public string com_ks_name { get; set; }
        public string ks_address { get; set; }
        public string barcode { get; set; }
        public string xc_barcode { get; set; }
        /// <summary>
        /// The only property that is not a string; every other value, including the dates and the
        /// age, is kept as unparsed text.
        /// </summary>
        public int person_meal_id { get; set; }
        public string check_type_code { get; set; }
        public string check_type_name { get; set; }
        public string create_by_code { get; set; }
        public string create_by_name { get; set; }
    }
}
