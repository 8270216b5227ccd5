/*
 * Crawls the map service's district hierarchy top-down and stores every returned region as an
 * Areas row. Main fetches the top level, then for each entry requests its children by id,
 * descending through cities and districts to streets, four levels in all. Each row is saved in its
 * own context before its children are fetched, so the database key it receives becomes their
 * ParentId, while ancestor names, short names and pinyin are copied down from the already-saved
 * parent objects. Every request blocks on its task result, and child requests retry on status
 * "120".
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Threading;
using System.Data.Entity;
using System.Linq;
using System.Configuration;

namespace LBSQQGetAreas
{
    class Program
    {
        /// <summary>
        /// Sent as the key query parameter on every request, top level and children alike.
        /// </summary>
        private static string Key = "YOUR_MAP_SERVICE_KEY";
        /// <summary>
        /// Format template for child lookups: {0} takes the parent region's id and {1} the key. The
        /// host part is read from the ApiHost app setting once, when the class is first used.
        /// </summary>
        private static string ApiUrl = ConfigurationManager.AppSettings["ApiHost"] + "/ws/district/v1/getchildren?id={0}&key={1}";

        /// <summary>
        /// Runs the whole crawl synchronously on the main thread; there is no resume point, and
        /// nothing checks whether rows already exist, so running it twice inserts every region
        /// again.
        /// </summary>
        static void Main(string[] args)
        {
            HttpClient httpClient = new HttpClient();
            List<Areas> areasList = new List<Areas>();

            // 获取省
            Task<string> taskReq = httpClient.GetStringAsync(string.Format(ConfigurationManager.AppSettings["ApiHost"] + "/ws/district/v1/getchildren?key={0}", Key));
            // Blocking on Result waits for the response; a failed request surfaces here as an
            // AggregateException and ends the program, since nothing catches it.
            string strResp = taskReq.Result;
            Resp provinceResp = JsonConvert.DeserializeObject<Resp>(strResp);
            // Unlike the child levels, the top-level request is not retried: any status other than
            // "0" skips the whole crawl and goes straight to the exit prompt.
            if (provinceResp.status == "0")
            {
                // The result is a list of lists, and at every level only its first inner list is
                // walked.
                foreach (var province in provinceResp.result[0])
                {
                    // Pinyin syllables are joined without separators, and Jianpin takes the
                    // upper-cased first letter of each syllable; for ["bei","jing"] this gives
                    // "beijing" and "BJ", with FirstChar "B". An empty syllable would throw on
                    // p[0], and a null pinyin list throws here because the top two levels have no
                    // fallback.
                    string provincePinyin = string.Join("", province.pinyin);
                    string provinceJianpin = string.Join("", province.pinyin.Select(p => p[0].ToString().ToUpper()));
                    string provinceFirstChar = province.pinyin[0][0].ToString().ToUpper();
                    // Province rows are the root: ParentId 0, LevelType 1, and ParentPath holds
                    // only the region's own id, which is also stored as CityCode. City and
                    // district fields and their short names and pinyin stay empty.
                    Areas areasProvince = new Areas
                    {
                        ParentId = 0,
                        LevelType = 1,
                        Name = province.fullname,
                        ShortName = province.name,
                        ParentPath = province.id,
                        Province = province.fullname,
                        City = "",
                        District = "",
                        ProvinceShortName = province.name,
                        CityShortName = "",
                        DistrictShortName = "",
                        ProvincePinyin = provincePinyin,
                        CityPinyin = "",
                        DistrictPinyin = "",
                        Pinyin = provincePinyin,
                        Jianpin = provinceJianpin,
                        FirstChar = provinceFirstChar,
                        CityCode = province.id,
                        ZipCode = "",
                        Lng = province.location.lng,
                        Lat = province.location.lat,
                        Remark1 = "",
                        Remark2 = ""
                    };

                    // A fresh context per row keeps each insert independent; SaveChanges must run
                    // before the child request, because it is what writes the generated ID back
                    // onto areasProvince for the cities' ParentId.
                    using (LBSQQGetAreasContext dbCtx = new LBSQQGetAreasContext())
                    {
                        dbCtx.Areases.Add(areasProvince);
                        dbCtx.SaveChanges();
                    }


                    // 获取市
                    Task<string> taskReqCity = httpClient.GetStringAsync(string.Format(ApiUrl, province.id, Key));
                    // Cities are requested with the province's service id, not its database ID.
                    string strRespCity = taskReqCity.Result;
                    Resp cityResp = JsonConvert.DeserializeObject<Resp>(strRespCity);
                    // While status is "120" the same URL is fetched again every 500 ms, with no
                    // limit on attempts, and each retry is logged with a timestamp; any other
                    // status ends the loop.
                    while (cityResp.status == "120")
                    {
                        Thread.Sleep(500);
                        taskReqCity = httpClient.GetStringAsync(string.Format(ApiUrl, province.id, Key));
                        strRespCity = taskReqCity.Result;
                        cityResp = JsonConvert.DeserializeObject<Resp>(strRespCity);

                        Console.WriteLine("地级市 while ... " + DateTime.Now);
                    }

                    // Any status other than "0" after the retries leaves this province with no
                    // city rows and moves on to the next province.
                    if (cityResp.status == "0")
                    {
                        foreach (var city in cityResp.result[0])
                        {
                            string cityPinyin = string.Join("", city.pinyin);
                            string cityJianpin = string.Join("", city.pinyin.Select(p => p[0].ToString().ToUpper()));
                            string cityFirstChar = city.pinyin[0][0].ToString().ToUpper();
                            // ParentPath extends the parent's path with the child's id, so with
                            // ids P and C a city gets "P,C", its districts "P,C,D" and its streets
                            // "P,C,D,S". Province fields come from the saved province object, not
                            // from the response.
                            Areas areasCity = new Areas
                            {
                                ParentId = areasProvince.ID,
                                LevelType = 2,
                                Name = city.fullname,
                                ShortName = city.name,
                                ParentPath = areasProvince.ParentPath + "," + city.id,
                                Province = areasProvince.Name,
                                City = city.fullname,
                                District = "",
                                ProvinceShortName = areasProvince.ShortName,
                                CityShortName = city.name,
                                DistrictShortName = "",
                                ProvincePinyin = areasProvince.Pinyin,
                                CityPinyin = cityPinyin,
                                DistrictPinyin = "",
                                Pinyin = cityPinyin,
                                Jianpin = cityJianpin,
                                FirstChar = cityFirstChar,
                                CityCode = city.id,
                                ZipCode = "",
                                Lng = city.location.lng,
                                Lat = city.location.lat,
                                Remark1 = "",
                                Remark2 = ""
                            };

                            // Saved before the district request so that areasCity.ID is filled in
                            // for the district rows' ParentId.
                            using (LBSQQGetAreasContext dbCtx = new LBSQQGetAreasContext())
                            {
                                dbCtx.Areases.Add(areasCity);
                                dbCtx.SaveChanges();
                            }


                            // 获取区县
                            Task<string> taskReqDistrict = httpClient.GetStringAsync(string.Format(ApiUrl, city.id, Key));
                            string strRespDistrict = taskReqDistrict.Result;
                            Resp districtResp = JsonConvert.DeserializeObject<Resp>(strRespDistrict);
                            // Same retry rule as for cities: status "120" repeats the request
                            // every 500 ms without limit.
                            while (districtResp.status == "120")
                            {
                                Thread.Sleep(500);
                                taskReqDistrict = httpClient.GetStringAsync(string.Format(ApiUrl, city.id, Key));
                                strRespDistrict = taskReqDistrict.Result;
                                districtResp = JsonConvert.DeserializeObject<Resp>(strRespDistrict);

                                Console.WriteLine("区县 while ... " + DateTime.Now);
                            }

                            if (districtResp.status == "0")
                            {
                                foreach (var district in districtResp.result[0])
                                {
                                    // When a district arrives with no pinyin list, one is
                                    // generated from fullname by ChineseSpellHelper with "," as
                                    // separator and split on that same "," back into syllables, so
                                    // the joins below work as they do for the upper levels.
                                    if (district.pinyin == null)
                                    {
                                        string strPinyin = ChineseSpellHelper.MakeSpellCode(district.fullname, ",", SpellOptions.EnableUnicodeLetter);
                                        district.pinyin = new List<string>();
                                        district.pinyin = strPinyin.Split(',').ToList();
                                    }

                                    string districtPinyin = string.Join("", district.pinyin);
                                    string districtJianpin = string.Join("", district.pinyin.Select(p => p[0].ToString().ToUpper()));
                                    string districtFirstChar = district.pinyin[0][0].ToString().ToUpper();
                                    // City here is areasCity.Name, which holds the city's
                                    // fullname, so every level stores full names for its ancestors
                                    // and keeps short names only in the ShortName fields.
                                    Areas areasDistrict = new Areas
                                    {
                                        ParentId = areasCity.ID,
                                        LevelType = 3,
                                        Name = district.fullname,
                                        ShortName = district.name,
                                        ParentPath = areasCity.ParentPath + "," + district.id,
                                        Province = areasProvince.Name,
                                        City = areasCity.Name,
                                        District = district.fullname,
                                        ProvinceShortName = areasProvince.ShortName,
                                        CityShortName = areasCity.ShortName,
                                        DistrictShortName = district.name,
                                        ProvincePinyin = areasProvince.Pinyin,
                                        CityPinyin = areasCity.Pinyin,
                                        DistrictPinyin = districtPinyin,
                                        Pinyin = districtPinyin,
                                        Jianpin = districtJianpin,
                                        FirstChar = districtFirstChar,
                                        CityCode = district.id,
                                        ZipCode = "",
                                        Lng = district.location.lng,
                                        Lat = district.location.lat,
                                        Remark1 = "",
                                        Remark2 = ""
                                    };

                                    // As with cities, the save must come first so that
                                    // areasDistrict.ID is set before street rows reference it.
                                    using (LBSQQGetAreasContext dbCtx = new LBSQQGetAreasContext())
                                    {
                                        dbCtx.Areases.Add(areasDistrict);
                                        dbCtx.SaveChanges();
                                    }


                                    // 获取街道
                                    Task<string> taskReqStreet = httpClient.GetStringAsync(string.Format(ApiUrl, district.id, Key));
                                    // Streets are requested with the district's service id; this
                                    // is the deepest level, so no request is made for a street's
                                    // own children.
                                    string strRespStreet = taskReqStreet.Result;
                                    Resp streetResp = JsonConvert.DeserializeObject<Resp>(strRespStreet);
                                    // Third copy of the retry loop; a change to the retry rule has
                                    // to be made in all three.
                                    while (streetResp.status == "120")
                                    {
                                        Thread.Sleep(500);
                                        taskReqStreet = httpClient.GetStringAsync(string.Format(ApiUrl, district.id, Key));
                                        strRespStreet = taskReqStreet.Result;
                                        streetResp = JsonConvert.DeserializeObject<Resp>(strRespStreet);

                                        Console.WriteLine("乡镇 while ... " + DateTime.Now);
                                    }

                                    if (streetResp.status == "0")
                                    {
                                        foreach (var street in streetResp.result[0])
                                        {
                                            // Same pinyin fallback as for districts, applied to
                                            // each street whose pinyin list is null.
                                            if (street.pinyin == null)
                                            {
                                                string strPinyin = ChineseSpellHelper.MakeSpellCode(street.fullname, ",", SpellOptions.EnableUnicodeLetter);
                                                street.pinyin = new List<string>();
                                                street.pinyin = strPinyin.Split(',').ToList();
                                            }

                                            string streetPinyin = string.Join("", street.pinyin);
                                            string streetJianpin = string.Join("", street.pinyin.Select(p => p[0].ToString().ToUpper()));
                                            string streetFirstChar = street.pinyin[0][0].ToString().ToUpper();
                                            // Street rows copy all three ancestors' names, short
                                            // names and pinyin; DistrictPinyin comes from the
                                            // district row, while Pinyin, Jianpin and FirstChar
                                            // describe the street itself.
                                            Areas areasStreet = new Areas
                                            {
                                                ParentId = areasDistrict.ID,
                                                LevelType = 4,
                                                Name = street.fullname,
                                                ShortName = street.name,
                                                ParentPath = areasDistrict.ParentPath + "," + street.id,
                                                Province = areasProvince.Name,
                                                City = areasCity.Name,
                                                District = areasDistrict.Name,
                                                ProvinceShortName = areasProvince.ShortName,
                                                CityShortName = areasCity.ShortName,
                                                DistrictShortName = areasDistrict.ShortName,
                                                ProvincePinyin = areasProvince.Pinyin,
                                                CityPinyin = areasCity.Pinyin,
                                                DistrictPinyin = areasDistrict.Pinyin,
                                                Pinyin = streetPinyin,
                                                Jianpin = streetJianpin,
                                                FirstChar = streetFirstChar,
                                                CityCode = street.id,
                                                ZipCode = "",
                                                Lng = street.location.lng,
                                                Lat = street.location.lat,
                                                Remark1 = "",
                                                Remark2 = ""
                                            };

                                            // Each street is committed on its own, so an exception
                                            // later in the crawl leaves every row saved so far in
                                            // the table.
                                            using (LBSQQGetAreasContext dbCtx = new LBSQQGetAreasContext())
                                            {
                                                dbCtx.Areases.Add(areasStreet);
                                                dbCtx.SaveChanges();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Waits for Enter so the console output stays visible once the crawl has finished or
            // been skipped.
            Console.WriteLine("Hit enter to exit...");
            Console.ReadLine();
        }
    }
}
