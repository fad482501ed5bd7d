namespace DorteVan.Data
{
    /// <summary>
    /// A member of a conversation, as the server's JSON names its fields.
    /// </summary>
    public class UserData : System.ICloneable
    {
        public object Clone()
        {
            return MemberwiseClone();
        }

        public string id { get; set; }
        public string email { get; set; }
        public string name { get; set; }
        public string user_type { get; set; }
        public string user_role { get; set; }
        public string photo { get; set; }
        public string has_default_photo { get; set; }
        public string presence_option_id { get; set; }
        public string presence_string { get; set; }
    }
}
