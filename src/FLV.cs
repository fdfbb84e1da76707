/*
 * Builds stream addresses and reads room details from a room's JSON text, using regular
 * expressions rather than a JSON parser. The constructor and refresh() fetch the room API response
 * for roomID into the private content cache. The FLV URL getters and the name and title getters
 * only read that cache and return an empty string when it is empty. isLive() is the only getter
 * that refetches before reading, so calling it also updates what the other getters see.
 */
using System;
using System.Text.RegularExpressions;
////////////////////////////////////////////////////////////
//直播地址:http://www.panda.tv/api_room?roomid=10
////////////////////////////////////////////////////////////
namespace PandaTVRecorder
{
    /// <summary>
    /// 熊猫FLV对象 存储熊猫直播间的FLV及其他资料，提炼完整的FLVURL
    /// </summary>
    public class FLV
    {
        /// <summary>
        /// Public flag; no method in this class reads or sets it.
        /// </summary>
        public bool isUserWantThreadStop = false;  //用户是否想停止正在下载的线程

        /// <summary>
        /// 熊猫直播间ID
        /// </summary>
        public string roomID = string.Empty;
        /// <summary>
        /// 直播间所有数据
        /// </summary>
        private string content = "";

        /// <summary>
        /// Any exception from the first fetch is swallowed after a message box is shown. content
        /// then stays "", so every getter returns an empty string until refresh() succeeds.
        /// </summary>
        public FLV(string roomID)
        {
            this.roomID = roomID;
            try
            {
                refresh();
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show("发生错误，请检查网络或通过交流群反馈");
            }
        }
        /// <summary>
        /// 从房间API读取资源
        /// </summary>
        public void refresh()
        {
            // Replaces the whole cached response. If the fetch returns null or empty, the getters
            // treat the room as having no data.
            content = Common.HttpGetConnectToServerFor("http://www.panda.tv/api_room?roomid=" + roomID);
        }
        public string GetFLVURLBak()
        {
            ///FLV模式 
            if (string.IsNullOrEmpty(content))
            {
                return string.Empty;
            }
            // The roomkey group is greedy and can run past its own field up to the last ","
            // followed by "plflag" in the text. The plflag group is lazy and stops at its first
            // closing quote.
            Regex roomKeyRegex = new Regex("room_key\":\"(?<roomkey>.+)\",\"plflag\":\"(?<plflag>.+?)\"");//正则表达式表达
            MatchCollection mc = roomKeyRegex.Matches(content);    //逐步检验
            string roomKeyValue = string.Empty;
            string roomKeyPlFlag = string.Empty;
            if (mc.Count > 0)
            {
                for (int i = 0; i < mc.Count; i++)
                {
                    roomKeyValue = mc[i].Groups["roomkey"].Value;//取出结果


                    // Takes the part after the first underscore, e.g. "x_3" gives "3". This method
                    // does not use the result, because the server number in its URL is fixed.
                    roomKeyPlFlag = mc[i].Groups["plflag"].Value.Split('_')?[1]; //取出结果

                    // Cuts the greedy capture back at its first `",`, e.g. `abc","foo` becomes
                    // `abc`, leaving just the key.
                    if (roomKeyValue.IndexOf("\",") > 0)
                    {
                        roomKeyValue = roomKeyValue.Substring(0, roomKeyValue.IndexOf("\","));
                    }
                    // Only the first match is used, since the loop returns on its first pass. The
                    // host number is fixed at 3.
                    return "http://pl" + 3 + ".live.panda.tv/live_panda/" + roomKeyValue + ".flv";
                }
            }
            return string.Empty;
        }

        public string GetFLVURLBak2()
        {
            ///FLV模式 
            if (string.IsNullOrEmpty(content))
            {
                return string.Empty;
            }
            Regex roomKeyRegex = new Regex("room_key\":\"(?<roomkey>.+)\",\"plflag\":\"(?<plflag>.+?)\"");//正则表达式表达
            MatchCollection mc = roomKeyRegex.Matches(content);    //逐步检验
            string roomKeyValue = string.Empty;
            string roomKeyPlFlag = string.Empty;
            if (mc.Count > 0)
            {
                for (int i = 0; i < mc.Count; i++)
                {

                    roomKeyValue = mc[i].Groups["roomkey"].Value;//取出结果
                    roomKeyPlFlag = mc[i].Groups["plflag"].Value.Split('_')?[1]; //取出结果

                    if (roomKeyValue.IndexOf("\",") > 0)
                    {
                        roomKeyValue = roomKeyValue.Substring(0, roomKeyValue.IndexOf("\","));
                    }

                    // Same as GetFLVURLBak except the host number is fixed at 4.
                    return "http://pl" + 4 + ".live.panda.tv/live_panda/" + roomKeyValue + ".flv";
                }
            }

            return string.Empty;
        }
        /// <summary>
        /// 获取flvURL
        /// </summary>
        /// <returns></returns>
        public string GetFLVURL()
        {
            ///FLV模式 
            if (string.IsNullOrEmpty(content))
            {
                return string.Empty;
            }
            Regex roomKeyRegex = new Regex("room_key\":\"(?<roomkey>.+)\",\"plflag\":\"(?<plflag>.+?)\"");//正则表达式表达
            MatchCollection mc = roomKeyRegex.Matches(content);    //逐步检验
            string roomKeyValue = string.Empty;
            string roomKeyPlFlag = string.Empty;
            if (mc.Count > 0)
            {
                for (int i = 0; i < mc.Count; i++)
                {
                    roomKeyValue = mc[i].Groups["roomkey"].Value;//取出结果
                    // Trims at the three-character `","`, a stricter marker than the `",` used by
                    // the two fixed-server variants, so a key containing `",` alone is kept whole.
                    if (roomKeyValue.IndexOf("\",\"") > 0)
                    {
                        roomKeyValue = roomKeyValue.Substring(0, roomKeyValue.IndexOf("\",\""));
                    }
                    //获取端口号信息
                    roomKeyPlFlag = mc[i].Groups["plflag"].Value.Split('_')?[1]; //取出结果
                 
                    // The host number comes from the plflag suffix. For example, room_key "abc"
                    // with plflag "x_5" yields host pl5 and path live_panda/abc.flv.
                    return "http://pl" + roomKeyPlFlag + ".live.panda.tv/live_panda/" + roomKeyValue + ".flv";
                }
            }
            return string.Empty;
        }
        public string GetRoomName()
        {
            if (string.IsNullOrEmpty(content))
            {
                return string.Empty;
            }
            // The pattern is not anchored to an opening quote, so the first key ending in name
            // (for example a nickname field) can match. Only that first match is returned.
            Regex roomNameRegex = new Regex("name\":\"(?<roomName>.+?)\"");//正则表达式表达
            MatchCollection mc = roomNameRegex.Matches(content);    //逐步检验
            string roomKeyValue = string.Empty;
            string roomName = string.Empty;

            if (mc.Count > 0)
            {
                for (int i = 0; i < mc.Count; i++)
                {
                    roomName = mc[i].Groups["roomName"].Value;//取出结果
                    roomName = Common.DeUnicode(roomName);
                    return roomName;
                }
            }
            return "";
        }
        /// <summary>
        /// 获取直播间标题
        /// </summary>
        /// <returns></returns>
        public string GetRoomTitle()
        {
            if (string.IsNullOrEmpty(content))
            {
                return string.Empty;
            }
            // Lazily skips from the first "roominfo" to the nearest following name field, so it
            // picks up the name inside that object rather than an earlier one.
            Regex roomTitleRegex = new Regex("roominfo.+?name\":\"(?<roomTitle>.+?)\"");//正则表达式表达
            MatchCollection mc = roomTitleRegex.Matches(content);    //逐步检验
            string roomKeyValue = string.Empty;
            string roomTitle = string.Empty;
            if (mc.Count > 0)
            {
                for (int i = 0; i < mc.Count; i++)
                {
                    roomTitle = mc[i].Groups["roomTitle"].Value;//取出结果
                    roomTitle = Common.DeUnicode(roomTitle);
                    return roomTitle;
                }
            }
            return "";
        }


        /// <summary>
        /// 主播是否正在直播
        /// </summary>
        /// <returns></returns>
        public bool isLive()
        {
            // Refetches so the status is current; this also replaces the cache used by the other
            // getters.
            refresh();
            if (string.IsNullOrEmpty(content))
            {
                return false;
            }
            Regex statusRegex = new Regex("\"status\":\"(?<isLive>.+?)\"");//正则表达式表达
            MatchCollection mc = statusRegex.Matches(content);    //逐步检验
            string roomKeyValue = string.Empty;
            string roomKeyPlFlag = string.Empty;
            bool isLive = false;

            if (mc.Count > 0)
            {
                for (int i = 0; i < mc.Count; i++)
                {

                    // Every match overwrites the result, so the last status field in the response
                    // decides. Only the exact value "2" (after trimming) counts as live.
                    isLive = mc[i].Groups["isLive"].Value.Trim() == "2";//取出结果
                   
                }
            }
            return isLive;
        }
    }
}
