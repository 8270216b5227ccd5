/*
 * Holds one administrative region per row at any of four levels, with its ancestors' names, short
 * names and pinyin copied onto it so a row can be read without joins.
 */
namespace LBSQQGetAreas
{
    public class Areas
    {
        /// <summary>
        /// Key filled in by the database on save; child rows store it as their ParentId.
        /// </summary>
        public int ID { get; set; }

        public int ParentId { get; set; }

        /// <summary>
        /// Set from 1 for the top level down to 4 for streets.
        /// </summary>
        public int LevelType { get; set; }

        public string Name { get; set; }

        public string ShortName { get; set; }

        public string ParentPath { get; set; }

        public string Province { get; set; }

        public string City { get; set; }

        public string District { get; set; }

        public string ProvinceShortName { get; set; }

        public string CityShortName { get; set; }

        public string DistrictShortName { get; set; }

        public string ProvincePinyin { get; set; }

        public string CityPinyin { get; set; }

        public string DistrictPinyin { get; set; }

        public string Pinyin { get; set; }

        /// <summary>
        /// 拼音首字母
        /// </summary>
        public string Jianpin { get; set; }

        public string FirstChar { get; set; }

        public string CityCode { get; set; }

        public string ZipCode { get; set; }

        public string Lng { get; set; }

        public string Lat { get; set; }

        public string Remark1 { get; set; }

        public string Remark2 { get; set; }
    }
}
