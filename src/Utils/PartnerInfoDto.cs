/*
 * One partner's record held entirely as strings, including dateentered, dateleft, hkidorno, ratio
 * and adjustedloss.
 */
namespace SpireDemo01.Utils
{
    public class PartnerInfoDto
    {
        public string key { get; set; }
        public string precedentpartner { get; set; }
        public string name { get; set; }
        public string raddress { get; set; }
        public string dateentered { get; set; }

        public string dateleft { get; set; }

        public string hkidorno { get; set; }

        /// <summary>
        /// ratio and adjustedloss are text, so any sum or share calculation must parse them first.
        /// </summary>
        public string ratio { get; set; }

        public string adjustedloss { get; set; }

        public string mpfso { get; set; }

        public string personal { get; set; }


    }

}
