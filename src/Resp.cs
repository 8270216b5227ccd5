using System.Collections.Generic;

namespace LBSQQGetAreas
{
    /// <summary>
    /// Shape of the getchildren response, with field names mirroring its JSON keys.
    /// </summary>
    public class Resp
    {
        /// <summary>
        /// 0：成功，其他值：失败。
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// 对status的描述。
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// 行政区划数据的版本，格式为年份加月份，如202003表示2020年第三个版本(即2020年3月的版本)，该字段由产品强行设置，并非数据本身的版本。
        /// </summary>
        public string data_version { get; set; }

        /// <summary>
        /// 结果集。
        /// </summary>
        public List<List<Result>> result { get; set; }
    }

    /// <summary>
    /// One division entry. The string id is reused as the next request's parent id and inside
    /// ParentPath.
    /// </summary>
    public class Result
    {
        /// <summary>
        /// 腾讯返回的编码
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 行政区划名称。
        /// </summary>
        public string name { get; set; } // 名称

        /// <summary>
        /// 行政区划详细名称。
        /// </summary>
        public string fullname { get; set; }//详细名称

        /// <summary>
        /// 行政区划中心点坐标
        /// </summary>
        public Location location { get; set; }

        /// <summary>
        /// 行政区划简称拼音数组
        /// </summary>
        public List<string> pinyin { get; set; }
    }

    /// <summary>
    /// Kept as strings and copied to Areas unchanged.
    /// </summary>
    public class Location
    {
        public string lat { get; set; }

        public string lng { get; set; }
    }
}
