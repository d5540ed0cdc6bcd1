/*
 * Saves and loads the game state as one flat binary blob, one file per index under the persistent
 * data path, and mirrors those files to Steam Remote Storage. GetGameByteData builds the blob from
 * GameData and MapController through the Write helpers. SetGameByteData reads it back through the
 * Read helpers in the same field order, with one shared cursor. No field carries a tag or a size,
 * so the two sides must stay in step. Cloud use stays off until InitSaveFile finds it allowed;
 * sync keeps whichever copy has the newer timestamp.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using System.Threading.Tasks;

public class FileSaveLoad
{
    static FileSaveLoad instance = null;
    /// <summary>
    /// Created on the first call; every caller shares this one instance and its cloud flag.
    /// </summary>
    public static FileSaveLoad get()
    {
        if (instance == null)
            instance = new FileSaveLoad();
        return instance;
    }

    byte[] GetGameByteData()
    {
        // Blob layout: a header byte (the chapter id, with 0x80 set for the cheat flag),
        // round_day, the order index and bank rate as single bytes, then the master, gen and city
        // records. After these come the arrow and road item sections, each preceded by a one-byte
        // count.
        return Connection.MergeArray(
            new byte[] { (byte)(GameData.get().m_id_chap | (GameData.get().m_is_cheat ? 0x80 : 0)) },
            BitConverter.GetBytes(GameData.get().round_day),
            new byte[] { (byte)GameData.get().idx_order, (byte)GameData.get().bank_rate },
            WriteMasterDataBytes(GameData.get().master_info),
            WriteGenDataBytes(GameData.get().gen_info),
            WriteCityDataBytes(GameData.get().city_info),
            new byte[] { (byte)MapController.get().GetAllArrowData().Count }, WriteArrowDataBytes(MapController.get().GetAllArrowData()),
            new byte[] { (byte)GameData.get().roaditem_info.Count }, WriteRoadItemBytes(GameData.get().roaditem_info)
            );

    }
    void SetGameByteData(byte[] bytes_data)
    {
        int readPos = 0;
        // The chapter id comes from the low four bits. InitGame runs before the Read helpers,
        // which only overwrite entries already in the dictionaries and so rely on the set of
        // entries it leaves there.
        int header = Connection.GetByte(bytes_data, ref readPos);
        int chapId = header & 0xf;
        GameData.get().InitGame(chapId);
        GameData.get().m_is_cheat = (header & 0x80) != 0;
        GameData.get().round_day = Connection.GetInt(bytes_data, ref readPos);
        GameData.get().idx_order = Connection.GetByte(bytes_data, ref readPos);
        GameData.get().bank_rate = Connection.GetByte(bytes_data, ref readPos);
        ReadMasterDataBytes(GameData.get().master_info,bytes_data, ref readPos);
        ReadGenDataBytes(GameData.get().gen_info,bytes_data, ref readPos);
        ReadCityDataBytes(GameData.get().city_info,bytes_data, ref readPos);
        // Arrows are written from MapController's list but read into GameData.arrow_info.
        ReadArrowDataBytes(GameData.get().arrow_info, bytes_data, ref readPos);
        ReadRoadItemDataBytes(GameData.get().roaditem_info, bytes_data, ref readPos);
        // order_info and auto_info are keyed by master id and refilled from the loaded records,
        // because the reader sets these values only on MasterData.
        foreach (var item in GameData.get().master_info)
        {
            MasterData data = item.Value;
            GameData.get().order_info[data.id] = data.m_order;
            GameData.get().auto_info[data.id] = data.is_auto;
        }
    }

    readonly int id_autosave = 7; //인데스7은 자동저장 전용 인덱스.

    public async void SaveAutoFile()
    {
        // Fire-and-forget: the bool from SaveFile is dropped, so the caller never learns that an
        // autosave failed.
        await SaveFile(id_autosave);
    }

    //1.게임 저장
    public async Task<bool> SaveFile(int id_file)
    {
        try
        {
            // Any exception while building or writing the blob gives false. The cloud upload is
            // started but not awaited, so true only means the local file was written.
            byte[] data_write = GetGameByteData();
            await WriteFileAsync(GetFilePathName(id_file), data_write);
            SaveToCloud(data_write, GetFileCloudName(id_file));
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public async Task<bool> LoadFile(int id_file)
    {
        string file_path = GetFilePathName(id_file);
        // File.Exists runs on a worker thread; a missing file returns false before any read.
        bool fileExists = await Task.Run(() => File.Exists(file_path));
        if (!fileExists)
        {
            return false;
        }
        byte[] bytes_data = null;
        try
        {
            bytes_data = await ReadFileAsync(GetFilePathName(id_file));
        }
        catch (Exception)
        {
            return false;
        }
        // A corrupt or short file returns false, and a game that is running is put back as it was.
        byte[] bytes_now = MapController.get() != null ? GetGameByteData() : null;
        try
        {
            SetGameByteData(bytes_data);
        }
        catch (Exception)
        {
            // The running game is restored with SetGameByteData itself; if that call also throws,
            // the exception leaves this method.
            if (bytes_now != null) SetGameByteData(bytes_now);
            return false;
        }
        return true;
    }

    public async Task<string> GetFileInfo(int id_file)
    {
        string file_path = GetFilePathName(id_file);
        bool fileExists = await Task.Run(() => File.Exists(file_path));
        if (!fileExists)
        {
            return "";
        }
        // Five bytes are enough for the header byte and the 4-byte round_day. The method returns
        // "chapter|year|month|day", or an empty string if the file is missing or cannot be opened.
        byte[] bytes_data = new byte[5];
        try
        {
            using (var fs = new FileStream(file_path, FileMode.Open))
            {
                await fs.ReadAsync(bytes_data, 0, bytes_data.Length); // 전체 파일을 읽지 않고 로도드 파일만
            }
        }
        catch (Exception)
        {
            return "";
        }
        int readPos = 0;
        // The cheat bit is masked off, as in SetGameByteData.
        int id = Connection.GetByte(bytes_data, ref readPos) & 0xf ;
        int day = Connection.GetInt(bytes_data, ref readPos);
        string chap_name = GameData.GetChapName(id);
        int start_year = GameData.GetChapStartYear(id);
        int y = 0; int m = 0; int d = 0;
        GameData.GetGameDate(start_year, day,out y,out m,out d);
        return chap_name + "|" + y.ToString() + "|" + m.ToString() + "|" + d.ToString();
    }

    string GetFilePathName(int id_file)
    {
        // Index n maps to save_n.dat. GetFileCloudName uses the same name without the folder, so
        // each local file pairs with the cloud file of the same index.
        return Application.persistentDataPath + "/" + "save_" + id_file.ToString() + ".dat";
    }
    string GetFileCloudName(int id_file)
    {
        return "save_" + id_file.ToString() + ".dat";
    }


    //2.파일 데이터 처리
    byte[] WriteMasterDataBytes(Dictionary<MasterID, MasterData> master_info)
    {
        // Each master record holds, in this order: money, soldier, fame, tran, id_teacher,
        // bank_money, four single bytes, map_pos, map_force_go_pos, map_dir, one friendship byte
        // for each master, then the four id arrays. Array lengths are not stored; the reader uses
        // the array sizes already in MasterData. Values written without a cast must have the width
        // the reader expects.
        byte[][] arr = new byte[master_info.Count][];
        int idx = 0;
        foreach (var item in master_info)
        {
            MasterData data = item.Value;
            byte[] arr_friends = new byte[master_info.Count];
            // Casts each index 0..Count-1 to MasterID, so 4 masters give 4 friendship bytes in
            // every record.
            for (int i = 0; i < master_info.Count; i++)
            {
                arr_friends[i] = (byte)data.GetFriendship((MasterID)i);
            }
            byte[][] arr_id_weapon = new byte[data.m_id_weapon.Length][];
            for (int i = 0; i < data.m_id_weapon.Length; i++)
            {
                arr_id_weapon[i] = BitConverter.GetBytes(data.m_id_weapon[i]);
            }
            byte[][] arr_id_trap = new byte[data.m_id_trap.Length][];
            for (int i = 0; i < data.m_id_trap.Length; i++)
            {
                arr_id_trap[i] = BitConverter.GetBytes(data.m_id_trap[i]);
            }
            byte[][] arr_id_method = new byte[data.m_id_method.Length][];
            for (int i = 0; i < data.m_id_method.Length; i++)
            {
                arr_id_method[i] = BitConverter.GetBytes(data.m_id_method[i]);
            }
            byte[][] arr_trap_use_idx = new byte[data.m_trap_use_idx.Length][];
            for (int i = 0; i < data.m_trap_use_idx.Length; i++)
            {
                // Cast to short so each entry takes 2 bytes, matching GetShort in
                // ReadMasterDataBytes.
                arr_trap_use_idx[i] = BitConverter.GetBytes((short)data.m_trap_use_idx[i]);
            }

            arr[idx] = Connection.MergeArray(
                            BitConverter.GetBytes(data.m_money),
                            BitConverter.GetBytes(data.m_soldier),
                            new byte[] { (byte)data.m_fame }, new byte[] { (byte)data.m_tran },
                            BitConverter.GetBytes(data.id_teacher),
                            BitConverter.GetBytes(data.bank_money),
                            new byte[] { (byte)data.m_sleep },
                            new byte[] { (byte)data.m_double_cost_day },
                            new byte[] { (byte)(data.is_auto ? 1 : 0) },
                            new byte[] { (byte)data.m_order },
                            BitConverter.GetBytes((short)data.map_pos),
                            BitConverter.GetBytes((short)data.map_force_go_pos),
                            new byte[] { (byte)data.map_dir },
                            arr_friends,
                            Connection.MergeArray(arr_id_weapon),
                            Connection.MergeArray(arr_id_trap),
                            Connection.MergeArray(arr_id_method),
                            Connection.MergeArray(arr_trap_use_idx)
                            );
            idx++;
        }
        return Connection.MergeArray(arr);
    }

    void ReadMasterDataBytes(Dictionary<MasterID, MasterData> master_info,byte[] bytes_data, ref int readPos)
    {
        // Fields are read in exactly the order they were written. Entries are visited in the
        // dictionary's enumeration order, which must match the order at save time.
        foreach (var item in master_info)
        {
            MasterData data = item.Value;
            data.m_money = Connection.GetInt(bytes_data, ref readPos);
            data.m_soldier = Connection.GetInt(bytes_data, ref readPos);
            data.m_fame = Connection.GetByte(bytes_data, ref readPos);
            data.m_tran = Connection.GetByte(bytes_data, ref readPos);
            data.id_teacher = Connection.GetShort(bytes_data, ref readPos);
            data.bank_money = Connection.GetInt(bytes_data, ref readPos);
            data.m_sleep = Connection.GetByte(bytes_data, ref readPos);
            data.m_double_cost_day = Connection.GetByte(bytes_data, ref readPos);
            // Any byte other than 1 reads as false.
            data.is_auto = Connection.GetByte(bytes_data, ref readPos) == 1;
            data.m_order = Connection.GetByte(bytes_data, ref readPos);
            data.map_pos = Connection.GetShort(bytes_data, ref readPos);
            data.map_force_go_pos = Connection.GetShort(bytes_data, ref readPos);
            data.map_dir = (MapDir)Connection.GetByte(bytes_data, ref readPos);
            for (int i = 0; i < master_info.Count; i++)
            {
                data.SetFriendship((MasterID)i, Connection.GetByte(bytes_data, ref readPos));
            }
            for (int i = 0; i < data.m_id_weapon.Length; i++)
            {
                data.m_id_weapon[i] = Connection.GetShort(bytes_data, ref readPos);
            }
            for (int i = 0; i < data.m_id_trap.Length; i++)
            {
                data.m_id_trap[i] = Connection.GetShort(bytes_data, ref readPos);
            }
            for (int i = 0; i < data.m_id_method.Length; i++)
            {
                data.m_id_method[i] = Connection.GetShort(bytes_data, ref readPos);
            }
            for (int i = 0; i < data.m_trap_use_idx.Length; i++)
            {
                data.m_trap_use_idx[i] = Connection.GetShort(bytes_data, ref readPos);
            }
        }
    }
    
    byte[] WriteGenDataBytes(Dictionary<short, GenData> gen_info)
    {
        byte[][] arr = new byte[gen_info.Count][];
        int idx = 0;
        foreach (var item in gen_info)
        {
            GenData data = item.Value;
            // Each gen record has a fixed layout: six stat bytes, work_id as a short, locate,
            // m_exp as a short, m_hp as a byte, then m_weapon. ReadGenDataBytes reads locate and
            // m_weapon as shorts.
            arr[idx] = Connection.MergeArray(
                             new byte[] { (byte)data.m_str, (byte)data.m_iq, (byte)data.m_tran, (byte)data.war_ground, (byte)data.war_tree, (byte)data.war_water },
                             BitConverter.GetBytes((short)data.work_id),
                             BitConverter.GetBytes(data.locate),
                             BitConverter.GetBytes((short)data.m_exp),
                             new byte[] { (byte)data.m_hp },
                             BitConverter.GetBytes(data.m_weapon)
                           );
            idx++;
        }
        return Connection.MergeArray(arr);
    }
    void ReadGenDataBytes(Dictionary<short, GenData> gen_info,byte[] bytes_data, ref int readPos)
    {
        foreach (var item in gen_info)
        {
            GenData data = item.Value;
            data.m_str = Connection.GetByte(bytes_data, ref readPos);
            data.m_iq = Connection.GetByte(bytes_data, ref readPos);
            data.m_tran = Connection.GetByte(bytes_data, ref readPos);
            data.war_ground = Connection.GetByte(bytes_data, ref readPos);
            data.war_tree = Connection.GetByte(bytes_data, ref readPos);
            data.war_water = Connection.GetByte(bytes_data, ref readPos);
            data.work_id = (MasterID)Connection.GetShort(bytes_data, ref readPos);
            data.locate = Connection.GetShort(bytes_data, ref readPos);
            data.m_exp = Connection.GetShort(bytes_data, ref readPos);
            data.m_hp = Connection.GetByte(bytes_data, ref readPos);
            data.m_weapon = Connection.GetShort(bytes_data, ref readPos);
        }
    }

    byte[] WriteCityDataBytes(Dictionary<short, CityData> city_info)
    {
        byte[][] arr = new byte[city_info.Count][];
        int idx = 0;
        foreach (var item in city_info)
        {
            CityData data = item.Value;
            // has_construct takes one byte per flag (1 or 0). Neither its length nor m_gen_list's
            // is stored, so the CityData arrays must already have their saved sizes when the file
            // is read.
            byte[] arr_has_construct = new byte[data.has_construct.Length];
            for (int i = 0; i < data.has_construct.Length; i++)
            {
                arr_has_construct[i] = (byte)(data.has_construct[i] ? 1 : 0);
            }
            byte[][] arr_gen = new byte[data.m_gen_list.Length][];
            for (int i = 0; i < data.m_gen_list.Length; i++)
            {
                arr_gen[i] = BitConverter.GetBytes(data.m_gen_list[i]);
            }
            arr[idx] = Connection.MergeArray(
                            BitConverter.GetBytes(data.m_people),
                            BitConverter.GetBytes(data.m_money),
                            BitConverter.GetBytes(data.m_soldier),
                            new byte[] { (byte)data.m_tran },
                            BitConverter.GetBytes((short)data.m_owner),
                            BitConverter.GetBytes((short)data.m_empty_method_master),
                            new byte[] { (byte)data.m_empty_method_day },
                            arr_has_construct,
                            Connection.MergeArray(arr_gen)
                            );
            idx++;
        }
        return Connection.MergeArray(arr);
    }
    void ReadCityDataBytes(Dictionary<short, CityData> city_info,byte[] bytes_data, ref int readPos)
    {
        foreach (var item in city_info)
        {
            CityData data = item.Value;
            data.m_people = Connection.GetInt(bytes_data, ref readPos);
            data.m_money = Connection.GetInt(bytes_data, ref readPos);
            data.m_soldier = Connection.GetInt(bytes_data, ref readPos);
            data.m_tran = Connection.GetByte(bytes_data, ref readPos);
            data.m_owner = (MasterID)Connection.GetShort(bytes_data, ref readPos);
            data.m_empty_method_master = (MasterID)Connection.GetShort(bytes_data, ref readPos);
            data.m_empty_method_day = Connection.GetByte(bytes_data, ref readPos);
            for (int i = 0; i < data.has_construct.Length; i++)
            {
                data.has_construct[i] = Connection.GetByte(bytes_data, ref readPos) == 1;
            }
            for (int i = 0; i < data.m_gen_list.Length; i++)
            {
                data.m_gen_list[i] = Connection.GetShort(bytes_data, ref readPos);
            }
        }
    }

    byte[] WriteArrowDataBytes(List<MapDir> arrow_dir_list)
    {
        // One byte per direction; GetGameByteData writes the count in front of this section.
        byte[] arr = new byte[arrow_dir_list.Count];
        int idx = 0;
        foreach (var item in arrow_dir_list)
        {
            arr[idx] = (byte)item; idx++;
        }
        return arr;
    }
    void ReadArrowDataBytes(List<MapDir> arrow_info, byte[] bytes_data, ref int readPos)
    {
        // Cleared first so a load replaces the list instead of adding to it; the one-byte count
        // prefix gives the number of entries, 0 to 255.
        arrow_info.Clear();
        int count = Connection.GetByte(bytes_data, ref readPos);
        for(int i=0;i< count; i++)
        {
            arrow_info.Add((MapDir)Connection.GetByte(bytes_data, ref readPos));
        }
    }

    byte[] WriteRoadItemBytes(Dictionary<int, RoadItemID> roaditem_info)
    {
        byte[][] arr = new byte[roaditem_info.Count][];
        int idx = 0;
        foreach (var item in roaditem_info)
        {
            // Each entry takes 3 bytes: the key as a short, then the item id as a byte. E.g. key
            // 300 with id 2 gives 2C 01 02 on a little-endian machine.
            arr[idx] = Connection.MergeArray(BitConverter.GetBytes((short)item.Key), new byte[] { (byte)item.Value });
            idx++;
        }
        return Connection.MergeArray(arr);
    }

    void ReadRoadItemDataBytes(Dictionary<int, RoadItemID> roaditem_info, byte[] bytes_data, ref int readPos)
    {
        // Cleared and rebuilt from count entries; a repeated key overwrites the earlier one.
        roaditem_info.Clear();
        int count = Connection.GetByte(bytes_data, ref readPos);
        for (int i = 0; i < count; i++)
        {
            int key = Connection.GetShort(bytes_data, ref readPos);
            roaditem_info[key] =(RoadItemID)Connection.GetByte(bytes_data, ref readPos);
        }
    }

    //스팀 클라우드-----------------------------
    //-------------테스트 //오프라인일경우에는 데이터 쓰기가 되지 않음 onlinestate
    public async void TestSteamCloud()
    {
       
        // Does nothing until InitSaveFile has turned cloud use on. Otherwise it writes file 0 to
        // the cloud synchronously under a fixed name, then queries whether it exists, the file
        // list and the quota.
        string cloudFilePath = "test.dat";
        if (!m_isCloudEnabled)
        {
            return;
        }
        string filePath = GetFilePathName(0);
        var data = await ReadFileAsync(filePath);
        Steamworks.SteamRemoteStorage.FileWrite(cloudFilePath, data, data.Length);
        bool TestCloud = Steamworks.SteamRemoteStorage.FileExists(cloudFilePath);
        int fileCount = Steamworks.SteamRemoteStorage.GetFileCount();
        for (int i = 0; i < fileCount; i++)
        {
            int fileSize;
            string fileName = Steamworks.SteamRemoteStorage.GetFileNameAndSize(i, out fileSize);
        }
        ulong TotalBytes;
        ulong AvailableBytes;
        Steamworks.SteamRemoteStorage.GetQuota(out TotalBytes, out AvailableBytes);

    }

    bool m_isCloudEnabled = false;
    /// <summary>
    /// fun_fail runs when cloud use is off, or when the async write reports an I/O failure or a
    /// result other than OK. fun_success runs only on a confirmed write. The callbacks run later,
    /// when the Steam call result arrives, not during this call.
    /// </summary>
    public void SaveToCloud(byte[] data,string fileName, System.Action fun_success=null, System.Action fun_fail = null)
    {
        if (!m_isCloudEnabled)
        {
            fun_fail?.Invoke();
            return;
        }
        var apiCall=Steamworks.SteamRemoteStorage.FileWriteAsync(fileName, data, (uint)data.Length);
        Steamworks.CallResult<Steamworks.RemoteStorageFileWriteAsyncComplete_t>.Create().Set(apiCall, (pCallback, bIOFailure) =>
        {
            if (bIOFailure || pCallback.m_eResult != Steamworks.EResult.k_EResultOK)
            {
                fun_fail?.Invoke();
                return;
            }
            fun_success?.Invoke();
        });
    }

    public async void InitSaveFile()
    {
        //Init Cloud
        bool enable = await Task.Run(()=>
        {
            // Cloud use needs both the app setting and the user's account setting to allow it.
            return  Steamworks.SteamRemoteStorage.IsCloudEnabledForApp() && Steamworks.SteamRemoteStorage.IsCloudEnabledForAccount();
        });
        m_isCloudEnabled = enable;
        if (!m_isCloudEnabled)
        {
            return;
        }
        //Sync File.
        for (int i = 0; i < 8; i++)
        {
            // Covers indices 0 to 7, including autosave index 7. Each sync is async void and is
            // not awaited, so all eight start without waiting for one another.
            SyncWithCloud(i);
        }
    }

    public async void SyncWithCloud(int id_file)
    {
        
        string localFilePath = GetFilePathName(id_file);
        bool fileExistsOnLocal = await Task.Run(()=> 
        {
            return File.Exists(localFilePath);
        });
        string cloudFilePath = GetFileCloudName(id_file);
        bool fileExistsOnCloud = await Task.Run(()=> 
        {
            return Steamworks.SteamRemoteStorage.FileExists(cloudFilePath);
        });
        if (!fileExistsOnLocal && !fileExistsOnCloud)
        {
            return;
        }
        // Both times are in Unix seconds. A missing copy counts as 0, so the copy that exists is
        // normally the newer one. E.g. local 1000 and cloud 1200 downloads the cloud copy, and
        // equal times copy nothing.
        long localFileModifiedTime = fileExistsOnLocal ? new DateTimeOffset(File.GetLastWriteTimeUtc(localFilePath)).ToUnixTimeSeconds() : 0;
        long cloudFileModifiedTime = fileExistsOnCloud ? Steamworks.SteamRemoteStorage.GetFileTimestamp(cloudFilePath) : 0; 
      
        if (cloudFileModifiedTime > localFileModifiedTime)
        {
            //Cloud to local;
            int fileSize = Steamworks.SteamRemoteStorage.GetFileSize(cloudFilePath);
            // The buffer is sized from the cloud file's size before the read;
            // FileReadAsyncComplete then copies the bytes read into it.
            byte[] data = new byte[fileSize];
            var apiCall = Steamworks.SteamRemoteStorage.FileReadAsync(cloudFilePath, 0, (uint)fileSize);
            Steamworks.CallResult<Steamworks.RemoteStorageFileReadAsyncComplete_t>.Create().Set(apiCall, (pCallback, bIOFailure) =>
            {
                if (bIOFailure || pCallback.m_eResult != Steamworks.EResult.k_EResultOK)
                {
                    return;
                }
                Steamworks.SteamRemoteStorage.FileReadAsyncComplete(pCallback.m_hFileReadAsync, data, pCallback.m_cubRead);
                // The local file is given the cloud timestamp, so a later sync finds equal times.
                WriteFile(localFilePath, data, cloudFileModifiedTime);
            });
        }
        else if (localFileModifiedTime > cloudFileModifiedTime)
        {
            //Local to cloud.
            byte[] data = await ReadFileAsync(localFilePath);
            var apiCall = Steamworks.SteamRemoteStorage.FileWriteAsync(cloudFilePath, data, (uint)data.Length);
            Steamworks.CallResult<Steamworks.RemoteStorageFileWriteAsyncComplete_t>.Create().Set(apiCall, (pCallback, bIOFailure) =>
            {
                if (bIOFailure || pCallback.m_eResult != Steamworks.EResult.k_EResultOK)
                {
                    return;
                }
                // After upload the local mtime is set to the uploaded copy's cloud timestamp, so
                // the next sync sees them as equal and copies nothing.
                System.IO.File.SetLastWriteTimeUtc(localFilePath, Tools.UnixTimeToDate(Steamworks.SteamRemoteStorage.GetFileTimestamp(cloudFilePath)));
            });
        }
    }

    /// <summary>
    /// async void because the Steam callback cannot await it, so a write error here is not reported
    /// back.
    /// </summary>
    async private void WriteFile(string filePath, byte[] data, long cloudFileModifiedTime)
    {
        await WriteFileAsync(filePath, data);
        File.SetLastWriteTimeUtc(filePath, Tools.UnixTimeToDate(cloudFileModifiedTime));
    }
    // File Async. ---
    async Task WriteFileAsync(string filePath, byte[] data)
    {
        // FileMode.Create truncates an existing file, so a shorter blob leaves no old bytes behind
        // it.
        using (var stream = new FileStream(filePath, FileMode.Create))
        {
            await stream.WriteAsync(data, 0, data.Length);
        }
    }
    private async  Task<byte[]> ReadFileAsync(string filePath)
    {
        using (var stream = new FileStream(filePath, FileMode.Open))
        {
            // The buffer is sized to the whole file, one ReadAsync call fills it, and the bytes
            // are returned unchanged.
            byte[] buffer = new byte[stream.Length];
            await stream.ReadAsync(buffer, 0, (int)stream.Length);
            return buffer;
        }
    }
    // File Async. ---
}
