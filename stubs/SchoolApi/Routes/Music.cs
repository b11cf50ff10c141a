// 学校 Web API 的替身（stand-in）：/api/Music 音乐类型与音乐。
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace SchoolApi.Routes
{
    public class MusicRoutes : IRoutes
    {
        /// <summary>
        /// AddMusicMenu 的字段；新增时 AdderId 为学校 Id，记为 SchoolId
        /// </summary>
        class MusicType
        {
            public string Id, MenuName, Des, AdderId, SchoolId;
        }

        /// <summary>
        /// AddMusicModel 的字段
        /// </summary>
        class Music
        {
            public string MusicId, MusicName, MusicType, SchoolId, MusicPath;
            public int MusicSize, TotalSecond;
            public DateTime AddDate;
        }

        Store db;
        readonly List<MusicType> types = new List<MusicType>();
        readonly List<Music> musics = new List<Music>();

        public void Register(ApiServer api)
        {
            db = api.Store;
            foreach (string name in db.Settings.MusicTypes)
            {
                types.Add(new MusicType { Id = Store.NewId(), MenuName = name, AdderId = db.School.Id, SchoolId = db.School.Id });
            }
            api.Add("/api/Music/GetAllMusicType", r => ApiReply.Ok(types.Where(t => t.SchoolId == r["schoolId"])
                .Select(t => new { MenuId = t.Id, t.MenuName, t.Des, t.AdderId }).ToList()));
            api.Add("/api/Music/AddMusicType", AddMusicType);
            api.Add("/api/Music/UpdateMusicType", UpdateMusicType);
            api.Add("/api/Music/DelMusicType", r => ApiReply.Ok(types.RemoveAll(t => t.Id == JsonConvert.DeserializeObject<string>(r.Body)) > 0));
            api.Add("/api/Music/GetMusicListNumber", r => ApiReply.Ok(MusicsOf(r).Count()));
            api.Add("/api/Music/GetMusicList", r => ApiReply.Ok(r.Page(MusicsOf(r))
                .Select(m => new { m.MusicId, m.MusicName, TotalTime = string.Format("{0:D2}:{1:D2}", m.TotalSecond / 60, m.TotalSecond % 60), m.AddDate, MusicPath = db.Url(m.MusicPath) }).ToList()));
            api.Add("/api/Music/AddMusic", AddMusic);
            api.Add("/api/Music/DelMusic", r => ApiReply.Ok(musics.RemoveAll(m => m.MusicId == JsonConvert.DeserializeObject<string>(r.Body)) > 0));
        }

        /// <summary>
        /// 学校的音乐，typeId 不空时为该类型的，名称含 searchContent 的，新加的在前
        /// </summary>
        IEnumerable<Music> MusicsOf(ApiRequest r)
        {
            string typeId = r["typeId"], search = r["searchContent"];
            return musics.AsEnumerable().Reverse().Where(m => m.SchoolId == r["schoolId"] && (string.IsNullOrEmpty(typeId) || m.MusicType == typeId)
                && (string.IsNullOrEmpty(search) || m.MusicName.Contains(search)));
        }

        /// <summary>
        /// 同校重名的不加，答复 false
        /// </summary>
        ApiReply AddMusicType(ApiRequest r)
        {
            var t = JsonConvert.DeserializeObject<MusicType>(r.Body);
            t.SchoolId = t.AdderId;
            if (string.IsNullOrWhiteSpace(t.MenuName) || types.Any(x => x.SchoolId == t.SchoolId && x.MenuName == t.MenuName)) return ApiReply.Ok(false);
            types.Add(t);
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// 改名称与描述；改成同校另一类型的名称时答复 false
        /// </summary>
        ApiReply UpdateMusicType(ApiRequest r)
        {
            var m = JsonConvert.DeserializeObject<MusicType>(r.Body);
            var t = types.FirstOrDefault(x => x.Id == m.Id);
            if (t == null || string.IsNullOrWhiteSpace(m.MenuName) || types.Any(x => x != t && x.SchoolId == t.SchoolId && x.MenuName == m.MenuName)) return ApiReply.Ok(false);
            t.MenuName = m.MenuName;
            t.Des = m.Des;
            return ApiReply.Ok(true);
        }

        /// <summary>
        /// 文件须已上传到 MusicPath
        /// </summary>
        ApiReply AddMusic(ApiRequest r)
        {
            var m = JsonConvert.DeserializeObject<Music>(r.Body);
            if (string.IsNullOrWhiteSpace(m.MusicName) || !db.Files.ContainsKey(Store.FilePath(m.MusicPath) ?? string.Empty)) return ApiReply.Ok(false);
            m.AddDate = DateTime.Now;
            musics.Add(m);
            return ApiReply.Ok(true);
        }
    }
}
