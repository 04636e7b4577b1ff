/*
 * Converts game state, settings and static game data to and from a line-based text format. Each
 * line starts with a three-digit record tag, and its payload holds fixed-width decimal fields,
 * with text stored as UTF-16 hex. The payload is written in reverse order, with a random hex digit
 * before each character. SaveData and SaveConfig build payloads with AddZero and GetStringToByte,
 * wrap each one with GetCodedString, pad all lines to one length in FigureAlign and write them
 * through IOUtils. The Load methods read lines back, recover payloads with GetComposedString and
 * parse fixed offsets into the GameEntity given to the constructor. LoadData needs records in the
 * order SaveData writes them, because later records attach to the floor, room or venturer created
 * by earlier ones.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using MakeDungeon.Const;
using MakeDungeon.Entity;
using GameCommon.Utils;
using MakeDungeon.Entity.Room;
using MakeDungeon.Character;

namespace MakeDungeon.Utils {
    public class DataUtil {
        /// <summary>
        /// Start coordinates passed to Floor.AddFloor for every floor LoadData rebuilds; save files
        /// do not store a start point per floor.
        /// </summary>
        private const byte DEFAULT_START_X = 1;
        private const byte DEFAULT_START_Y = 1;

        /// <summary>
        /// Static data files, each read by its matching Load* method; the treasure, trap and boss
        /// files are parsed without checking the tag, while the others hold several record kinds
        /// told apart by it.
        /// </summary>
        private const string ACTION_FILE_PATH = "./Content/data/data.0";
        private const string MONSTER_FILE_PATH = "./Content/data/data.1";
        private const string BOSS_FILE_PATH = "./Content/data/data.2";
        private const string VENTURER_FILE_PATH = "./Content/data/data.3";
        private const string TREASURE_FILE_PATH = "./Content/data/data.4";
        private const string TRAP_FILE_PATH = "./Content/data/data.5";
        private const string EVENT_FILE_PATH = "./Content/data/data.6";
        /// <summary>
        /// A save slot file is this prefix plus the slot number, so slot 3 is "./save/save.3";
        /// GetSaveList scans slots 0 to 9.
        /// </summary>
        private const string SAVE_FILE_PATH = "./save/save.";
        private const string INIT_FILE_PATH = "./save/game.conf";

        /// <summary>
        /// Record tags for save files, written as the first three characters of each line; LoadData
        /// reads exactly three characters, so each tag must stay a distinct three-digit number.
        /// </summary>
        private const short HEAD_GAME = 183;
        private const short HEAD_FLOOR = 981;
        private const short HEAD_PART = 764;
        private const short HEAD_ROOM = 255;
        private const short HEAD_NEST_MST = 499;
        private const short HEAD_NEST_MON = 602;
        private const short HEAD_BOSS_MST = 511;
        private const short HEAD_BOSS_APR = 343;
        private const short HEAD_VENT = 422;
        private const short HEAD_BTTL = 961;
        private const short HEAD_VENT_ACT = 833;
        private const short HEAD_TP = 119;
        private const short HEAD_EVENT = 291;

        /// <summary>
        /// Record tags in the static data files, used by LoadVenturer, LoadRoomNest, LoadAction and
        /// LoadEvent to choose how to parse a line.
        /// </summary>
        private const short HEAD_FAMILY = 899;
        private const short HEAD_MONSTER = 898;
        private const short HEAD_JOB = 897;
        private const short HEAD_NAME = 896;
        private const short HEAD_ITEM = 895;
        private const short HEAD_MAGIC = 894;
        private const short HEAD_EVENT_INFO = 893;
        private const short HEAD_EVENT_MSG = 892;
        private const short HEAD_TRAP = 891;
        private const short HEAD_TREASURE = 890;
        private const short HEAD_BOSS = 889;

        /// <summary>
        /// Source of everything saved and target of everything loaded; lookups by id during loading
        /// also go through it.
        /// </summary>
        private GameEntity ge;
        private IOUtils iou;
        /// <summary>
        /// Seed counter passed to RandomUtil.GetRandomNumber and incremented for every padding
        /// digit, across all calls on this instance.
        /// </summary>
        private int num;

        public DataUtil(GameEntity ge) {
            this.ge = ge;
            iou = new IOUtils();
        }

        /// <summary>
        /// Reads the first line of each existing slot file, which SaveData always writes as the
        /// HEAD_GAME record, and passes ge the game time (offset 0, 12 digits), mana (offset 12, 12
        /// digits) and floor count (offset 24, 3 digits); missing slots are skipped.
        /// </summary>
        public void GetSaveList() {
            for (int i = 0; i < 10; i++) {
                if (File.Exists(SAVE_FILE_PATH + i)) {
                    string saveData = GetComposedString(iou.GetFirstLineString(SAVE_FILE_PATH + i));
                    ge.AddSaveData(i, GetLong(saveData, 0, 12), GetLong(saveData, 12, 12), GetInt(saveData, 24, 3));
                }
            }
        }

        /// <summary>
        /// Writes the whole game into the given slot. The line order is the game record, the event
        /// flags, then for each floor a HEAD_FLOOR line, one HEAD_PART line per row and each room
        /// line followed by its monster records. After that come the HEAD_VENT, HEAD_VENT_ACT and
        /// HEAD_TP lines for each venturer. LoadData depends on this order.
        /// </summary>
        public void SaveData(int number) {
            ArrayList al = new ArrayList();
            Floor floor = ge.Floor;
            BattleAction battleAction = ge.BattleAction;

            // 基本情報
            StringBuilder  gameInfo = new StringBuilder();
            gameInfo.Append(AddZero(ge.GameTime, 12));
            gameInfo.Append(AddZero(ge.Mana, 12));
            gameInfo.Append(AddZero(floor.GetCount(), 3));
            // Stores the floor number minus one; LoadData reads it back at offset 27 as the number
            // of Floor.Up calls to make after Floor.Reset.
            gameInfo.Append(AddZero(floor.GetFloorNumber() - 1, 3));
            gameInfo.Append(AddZero(ge.Famous, 10));
            gameInfo.Append(AddZero(ge.Exp, 12));
            gameInfo.Append(AddZero(ge.Scenario, 3));
            gameInfo.Append(AddZero(ge.DeadCount, 4));
            gameInfo.Append(AddZero(ge.ArrivalFloor, 3));
            al.Add(GetCodedString(HEAD_GAME, gameInfo.ToString()));

            // イベント情報
            StringBuilder eventInfo = new StringBuilder();
            // A count followed by one digit per event, 1 when executed; with three events and only
            // the second done, the payload is "003010".
            eventInfo.Append(AddZero(ge.GetEventCount(), 3));
            for (int i = 0; i < ge.GetEventCount(); i++) {
                eventInfo.Append(AddZero(ge.IsEventExec(i) ? 1 : 0, 1));
            }
            al.Add(GetCodedString(HEAD_EVENT, eventInfo.ToString()));

            for (int i = 0; i < floor.GetCount(); i++) {
                // FLOOR情報
                StringBuilder floorInfo = new StringBuilder();
                // Floor record: index, cost max, width and height, three digits each; LoadData
                // keeps the width from offset 6 to parse the HEAD_PART rows that follow.
                floorInfo.Append(AddZero(i, 3));
                floorInfo.Append(AddZero(floor.GetCostMax(i), 3));
                floorInfo.Append(AddZero(floor.GetFloorMaxX(i), 3));
                floorInfo.Append(AddZero(floor.GetFloorMaxY(i), 3));
                al.Add(GetCodedString(HEAD_FLOOR, floorInfo.ToString()));

                // フロア詳細 
                for (int y = 0; y < floor.GetFloorMaxY(i); y++) {
                    StringBuilder roomInfo = new StringBuilder();
                    roomInfo.Append(AddZero(y, 3));
                    for (int x = 0; x < floor.GetFloorMaxX(i); x++) {
                        roomInfo.Append(AddZero(floor.GetFloorPart(x, y, i), 3));
                    }
                    al.Add(GetCodedString(HEAD_PART, roomInfo.ToString()));
                }

                // ROOM-BASE
                // ROOM-NEST
                // ROOM-BOSS
                for (int j = 0; j < floor.GetRoomCount(i); j++) {
                    StringBuilder roomData = new StringBuilder();
                    RoomBase room = floor.GetRoom(i, j);
                    // Common room fields: kind (0), id (3), X (6), Y (9) and breed time (12, five
                    // digits); nest and boss rooms append experience at offset 17, and nests add a
                    // monster count at 27, before the room line is added.
                    roomData.Append(AddZero(room.Kind, 3));
                    roomData.Append(AddZero(room.Id, 3));
                    roomData.Append(AddZero(room.X, 3));
                    roomData.Append(AddZero(room.Y, 3));
                    roomData.Append(AddZero(room.BreedTime, 5));

                    if (room.IsNest()) {
                        RoomNest rn = floor.GetRoomNest(i, j);
                        roomData.Append(AddZero(rn.Exp, 10));
                        roomData.Append(AddZero(rn.GetMonsterCount(), 3));
                        al.Add(GetCodedString(HEAD_ROOM, roomData.ToString()));

                        // The nest's master stats follow its room line so that LoadData can apply
                        // them to the room it has just created.
                        Monster mn = rn.GetMonsterData();
                        StringBuilder monsterData = new StringBuilder();
                        monsterData.Append(AddZero(mn.Lv, 3));
                        monsterData.Append(AddZero(mn.HpMax, 5));
                        monsterData.Append(AddZero(mn.Agi, 3));
                        monsterData.Append(AddZero(mn.Attack, 3));
                        monsterData.Append(AddZero(mn.Deffence, 3));
                        al.Add(GetCodedString(HEAD_NEST_MST, monsterData.ToString()));

                        // Per-monster layout: index 0, direction 3, level 6, hp 9, max hp 14, agi
                        // 19, attack 22, defence 25, move count 28, X 38, Y 41, status 44,
                        // abnormal count 47, floor 51, search 54, battle index 57.
                        for (int k = 0; k < rn.GetMonsterCount(); k++) {
                            Monster kmn = rn.GetMonster(k);
                            StringBuilder kmonsterData = new StringBuilder();
                            kmonsterData.Append(AddZero(k, 3));
                            kmonsterData.Append(AddZero(kmn.Direction, 3));
                            kmonsterData.Append(AddZero(kmn.Lv, 3));
                            kmonsterData.Append(AddZero(kmn.Hp, 5));
                            kmonsterData.Append(AddZero(kmn.HpMax, 5));
                            kmonsterData.Append(AddZero(kmn.Agi, 3));
                            kmonsterData.Append(AddZero(kmn.Attack, 3));
                            kmonsterData.Append(AddZero(kmn.Deffence, 3));
                            kmonsterData.Append(AddZero(kmn.MoveCount, 10));
                            kmonsterData.Append(AddZero(kmn.X, 3));
                            kmonsterData.Append(AddZero(kmn.Y, 3));
                            kmonsterData.Append(AddZero(kmn.Status, 3));
                            kmonsterData.Append(AddZero(kmn.AbnormalCount, 4));
                            kmonsterData.Append(AddZero(kmn.Floor, 3));
                            kmonsterData.Append(AddZero(kmn.Search, 3));

                            // バトル情報
                            int battleIndex = battleAction.GetMonsterIndex(kmn);
                            // 9999 in the four-digit battle field means no battle entry; when
                            // LoadData reads it, it leaves BattleIndex as it is.
                            if (kmn.IsBattle && battleIndex != -1) {
                                kmonsterData.Append(AddZero(battleIndex, 4));
                            } else {
                                kmonsterData.Append(AddZero(9999, 4));
                            }
                            al.Add(GetCodedString(HEAD_NEST_MON, kmonsterData.ToString()));
                        }
                    } else if (room.IsBoss()) {
                        RoomBoss rb = floor.GetRoomBoss(i, j);
                        roomData.Append(AddZero(rb.Exp, 10));
                        al.Add(GetCodedString(HEAD_ROOM, roomData.ToString()));

                        Monster mn = rb.GetBossData();
                        StringBuilder monsterData = new StringBuilder();
                        monsterData.Append(AddZero(mn.Lv, 3));
                        monsterData.Append(AddZero(mn.HpMax, 5));
                        monsterData.Append(AddZero(mn.Agi, 3));
                        monsterData.Append(AddZero(mn.Attack, 3));
                        monsterData.Append(AddZero(mn.Deffence, 3));
                        al.Add(GetCodedString(HEAD_BOSS_MST, monsterData.ToString()));

                        // An appearance record is written only when a boss is present, so a room
                        // without one has no HEAD_BOSS_APR line and LoadData never calls Appear
                        // for it.
                        if (rb.GetBoss() != null) {
                            Monster kmn = rb.GetBoss();
                            StringBuilder kmonsterData = new StringBuilder();
                            // Boss layout: level 0, hp 3, max hp 8, agi 13, attack 16, defence 19,
                            // X 22, Y 25, status 28, abnormal count 31, floor 35, battle index 38.
                            kmonsterData.Append(AddZero(kmn.Lv, 3));
                            kmonsterData.Append(AddZero(kmn.Hp, 5));
                            kmonsterData.Append(AddZero(kmn.HpMax, 5));
                            kmonsterData.Append(AddZero(kmn.Agi, 3));
                            kmonsterData.Append(AddZero(kmn.Attack, 3));
                            kmonsterData.Append(AddZero(kmn.Deffence, 3));
                            kmonsterData.Append(AddZero(kmn.X, 3));
                            kmonsterData.Append(AddZero(kmn.Y, 3));
                            kmonsterData.Append(AddZero(kmn.Status, 3));
                            kmonsterData.Append(AddZero(kmn.AbnormalCount, 4));
                            kmonsterData.Append(AddZero(kmn.Floor, 3));


                             // バトル情報
                            int battleIndex = battleAction.GetMonsterIndex(kmn);
                            if (kmn.IsBattle && battleIndex != -1) {
                                kmonsterData.Append(AddZero(battleIndex, 4));
                            } else {
                                kmonsterData.Append(AddZero(9999, 4));
                            }
                            al.Add(GetCodedString(HEAD_BOSS_APR, kmonsterData.ToString()));
                        }
                    } else {
                        al.Add(GetCodedString(HEAD_ROOM, roomData.ToString()));
                    }
                }
            }

            for (int i = 0; i < ge.GetVenturerCount(); i++) {
                Venturer v = ge.GetVenturer(i);

                // 冒険者情報
                StringBuilder venturerInfo = new StringBuilder();
                // Names are padded to 20 characters with full-width spaces and written as UTF-16
                // hex, giving 80 digits; LoadData reads the numeric fields from offset 160 on, so
                // both texts must fit in 20 characters for those offsets to hold.
                venturerInfo.Append(GetStringToByte(AddSpace(v.Name, 20))); // 名前
                venturerInfo.Append(GetStringToByte(AddSpace(v.ImageName, 20))); // 画像名
                venturerInfo.Append(AddZero(v.Lv, 3));
                venturerInfo.Append(AddZero(v.Kind, 3));
                venturerInfo.Append(AddZero(v.Search, 3));
                venturerInfo.Append(AddZero(v.HpMax, 5));
                venturerInfo.Append(AddZero(v.MpMax, 3));
                venturerInfo.Append(AddZero(v.Agi, 3));
                venturerInfo.Append(AddZero(v.X, 3));
                venturerInfo.Append(AddZero(v.Y, 3));
                venturerInfo.Append(AddZero(v.Status, 3));
                venturerInfo.Append(AddZero(v.GetBaseAttack(), 3));
                venturerInfo.Append(AddZero(v.GetBaseDeffence(), 3));
                venturerInfo.Append(AddZero(v.GetFatigueMaxBase(), 10));
                venturerInfo.Append(AddZero(v.Exp, 6));
                venturerInfo.Append(AddZero(v.Job.Id, 3));
                venturerInfo.Append(AddZero(v.Direction, 3));
                venturerInfo.Append(AddZero(v.Hp, 5));
                venturerInfo.Append(AddZero(v.Mp, 3));
                venturerInfo.Append(AddZero(v.MoveCount, 10));
                venturerInfo.Append(AddZero(v.AbnormalCount, 4));
                venturerInfo.Append(AddZero(v.Floor, 3));
                venturerInfo.Append(AddZero(v.ArrivalFloor, 3));
                venturerInfo.Append(AddZero(v.Fatigue, 10));
                venturerInfo.Append(AddZero(v.FieldView, 3));
                venturerInfo.Append(AddZero(v.Money, 10));
                venturerInfo.Append(AddZero(v.TentExp, 6));
                venturerInfo.Append(AddZero(v.AppropriateFloor, 3));
                // An id of -1 is stored as 999, and LoadData does not add an item for 999.
                venturerInfo.Append(AddZero(v.GetArmsId() != -1 ? v.GetArmsId() : 999, 3));
                venturerInfo.Append(AddZero(v.GetArmerId() != -1 ? v.GetArmerId() : 999, 3));

                // バトル情報
                int battleIndex = battleAction.GetVenturerIndex(v);
                venturerInfo.Append(AddZero(v.IsBattle && battleIndex != -1 ? battleIndex : 9999, 4));
                al.Add(GetCodedString(HEAD_VENT, venturerInfo.ToString()));

                // アイテムマジック情報
                StringBuilder venturerAction = new StringBuilder();
                // Layout: item count, item ids, magic count and magic ids, all three digits each;
                // LoadData finds the magic count at 3 + itemCount * 3.
                venturerAction.Append(AddZero(v.GetItemCount(), 3));
                for (int j = 0; j < v.GetItemCount(); j++) {
                    venturerAction.Append(AddZero(v.GetItem(j).Id, 3));
                }
                venturerAction.Append(AddZero(v.GetMagicCount(), 3));
                for (int j = 0; j < v.GetMagicCount(); j++) {
                    venturerAction.Append(AddZero(v.GetMagic(j).Id, 3));
                }
                venturerAction.Append(AddZero(v.GetMagicCount(), 3));
                al.Add(GetCodedString(HEAD_VENT_ACT, venturerAction.ToString()));

                // 離脱ポイント情報
                StringBuilder turningPoints = new StringBuilder();
                // A count, then 18 digits per point: floor, X, Y, return direction, decision
                // direction and a start flag of 1 or 0, three digits each.
                turningPoints.Append(AddZero(v.GetTurningPointCount(), 3));
                for (int j = 0; j < v.GetTurningPointCount(); j++) {
                    turningPoints.Append(AddZero(v.GetTPFloor(j), 3));
                    turningPoints.Append(AddZero(v.GetTPX(j), 3));
                    turningPoints.Append(AddZero(v.GetTPY(j), 3));
                    turningPoints.Append(AddZero(v.GetReturnDirection(j), 3));
                    turningPoints.Append(AddZero(v.GetDecisionDirection(j), 3));
                    turningPoints.Append(AddZero(v.IsStartPoint(j) ? 1 : 0, 3));
                }
                al.Add(GetCodedString(HEAD_TP, turningPoints.ToString()));
            }
            // FigureAlign pads every line to the length of the longest before the file is written.
            iou.WriteFile(SAVE_FILE_PATH + number, FigureAlign(al));
        }

        /// <summary>
        /// Rebuilds the game from a slot, choosing a parser by the first three characters of each
        /// raw line and stopping at the first empty line. currentFloor, floorIndex, floorMaxX and
        /// nowRoom carry context from one record to the ones after it. A HEAD_PART line uses the
        /// width from the last HEAD_FLOOR, and nest and boss records use the room from the last
        /// HEAD_ROOM. Jobs, items, magic and room templates are looked up by id among the entries
        /// the Load* data methods add to ge.
        /// </summary>
        public void LoadData(int number) {
            int currentFloor = 0;
            int floorIndex = 0;
            byte floorMaxX = 0;
            int nowRoom = 0;

            foreach (string line in iou.GetLineString(SAVE_FILE_PATH + number)) {
                if (line.Length == 0) {
                    break;
                }
                string text = GetComposedString(line);
                // The tag comes from the raw line, while the fields come from the decoded payload.
                switch (GetInt(line, 0, 3)) {
                    // ゲーム情報
                case HEAD_GAME:
                    ge.GameTime = GetLong(text, 0, 12);
                    ge.Mana = GetLong(text, 12, 12);
                    GetInt(text, 24, 3);
                    // Saved floor number minus one, used after the loop to move to the saved
                    // floor.
                    currentFloor = GetInt(text, 27, 3);
                    ge.Famous = GetShort(text, 30, 10);
                    ge.Exp = GetInt(text, 40, 12);
                    ge.Scenario = GetByte(text, 52, 3);
                    ge.DeadCount = GetShort(text, 55, 4);
                    ge.ArrivalFloor = GetShort(text, 59, 3);
                    break;

                    // イベント情報
                case HEAD_EVENT:
                    // The event count is the first three digits; the flag for event i sits at
                    // offset 3 + i.
                    for (int i = 0; i < GetShort(text, 0, 3); i++) {
                        if (GetByte(text, 3 + i, 1) == 1) {
                            ge.EventExec(i);
                        }
                    }
                    break;

                    // フロア情報
                case HEAD_FLOOR:
                    floorIndex = GetInt(text, 0, 3);
                    floorMaxX = GetByte(text, 6, 3);
                    // Floor 0 starts over with InitFloor; any later floor calls Floor.Up both
                    // before and after AddFloor.
                    if (floorIndex != 0) {
                        ge.Floor.Up();
                    } else {
                        ge.InitFloor();
                    }
                    // Arguments: width (6), height (9), the default start point and cost max (3).
                    ge.Floor.AddFloor(floorMaxX,
                                      GetByte(text, 9, 3),
                                      DEFAULT_START_X,
                                      DEFAULT_START_Y,
                                      GetByte(text, 3, 3));
                    if (floorIndex != 0) {
                        ge.Floor.Up();
                    }
                    break;
                case HEAD_PART:
                    for (int j = 0; j < floorMaxX; j++) {
                        // The row number is at offset 0, and cell j is at 3 + j * 3 for as many
                        // cells as the last floor record's width.
                        ge.Floor.SetFloorPart(j, GetInt(text, 0, 3), GetByte(text, 3 + j * 3, 3));
                    }
                    break;
                case HEAD_ROOM:
                    int kind = GetInt(text, 0, 3);
                    int id = GetInt(text, 3, 3);
                    byte X = GetByte(text, 6, 3);
                    byte Y = GetByte(text, 9, 3);
                    // The room count taken before adding is used below as the index of the room
                    // added here, and the nest and boss records that follow use the same index.
                    nowRoom = ge.Floor.GetRoomCount();
                    // Kind 1 is a nest, 2 a boss, 3 a trap and 4 a treasure; only nests and bosses
                    // read experience from offset 17.
                    switch (kind) {
                    case 1:
                        ge.Floor.AddRoomNest(ge.GetRoomNest(id), X, Y);
                        ge.Floor.GetRoomNest(nowRoom).Exp = GetInt(text, 17, 10);
                        break;
                    case 2:
                        ge.Floor.AddRoomBoss(ge.GetRoomBoss(id), X, Y, (short)ge.Floor.GetCostMax());
                        ge.Floor.GetRoomBoss(nowRoom).Exp = GetLong(text, 17, 10);
                        break;
                    case 3:
                        ge.Floor.AddRoomTrap(ge.GetRoomTrap(id), X, Y);
                        break;
                    case 4:
                        ge.Floor.AddRoomTreasure(ge.GetRoomTreasure(id), X, Y);
                        break;
                    }
                    ge.Floor.GetRoom(nowRoom).BreedTime = GetInt(text, 12, 5);
                    break;
                case HEAD_BOSS_APR:
                    // Appear is called before GetBoss, and the saved hp, position, status and
                    // floor are then written onto the monster it returns.
                    ge.Floor.GetRoomBoss(nowRoom).Appear();
                    Monster bMn = ge.Floor.GetRoomBoss(nowRoom).GetBoss();
                    bMn.Hp = GetShort(text, 3, 5);
                    bMn.X = GetByte(text, 22, 3);
                    bMn.Y = GetByte(text, 25, 3);
                    bMn.Status = GetByte(text, 28, 3);
                    bMn.AbnormalCount = GetShort(text, 31, 4);
                    bMn.Floor = GetInt(text, 35, 3);
                    if (GetInt(text, 38, 4) != 9999) {
                        bMn.BattleIndex = GetInt(text, 38, 4);
                    }
                    break;
                case HEAD_BOSS_MST:
                    Monster bmn = ge.Floor.GetRoomBoss(nowRoom).GetBossData();
                    bmn.Lv = GetShort(text, 0, 3);
                    bmn.HpMax = GetShort(text, 3, 5);
                    bmn.Agi = GetShort(text, 8, 3);
                    bmn.Attack = GetShort(text, 11, 3);
                    bmn.Deffence = GetShort(text, 14, 3);
                    break;
                case HEAD_NEST_MON:
                    // Adds one monster to the nest, passing the floor index and the saved search
                    // value at offset 54, then fills the monster at the saved index with
                    // direction, hp, movement, position, status and floor.
                    ge.Floor.GetRoomNest(nowRoom).IncreaseMonster(floorIndex, GetInt(text, 54, 3));
                    Monster nmn = ge.Floor.GetRoomNest(nowRoom).GetMonster(GetInt(text, 0, 3));
                    nmn.Direction = GetByte(text, 3, 3);
                    nmn.Hp = GetShort(text, 9, 5);
                    nmn.MoveCount = GetInt(text, 28, 10);
                    nmn.X = GetByte(text, 38, 3);
                    nmn.Y = GetByte(text, 41, 3);
                    nmn.Status = GetByte(text, 44, 3);
                    nmn.AbnormalCount = GetShort(text, 47, 4);
                    nmn.Floor = GetInt(text, 51, 3);
                    if (GetInt(text, 57, 4) != 9999) {
                        nmn.BattleIndex = GetInt(text, 57, 4);
                    }
                    break;
                case HEAD_NEST_MST:
                    Monster nmmn = ge.Floor.GetRoomNest(nowRoom).GetMonsterData();
                    nmmn.Lv = GetShort(text, 0, 3);
                    nmmn.HpMax = GetShort(text, 3, 5);
                    nmmn.Agi = GetShort(text, 8, 3);
                    nmmn.Attack = GetShort(text, 11, 3);
                    nmmn.Deffence = GetShort(text, 14, 3);
                    break;
                case HEAD_VENT:
                    // The name and image name are 80 hex digits each at 0 and 80, followed by the
                    // numeric fields in SaveData's order up to the job id at 211.
                    ge.AddVenturer(GetEncodeString(text, 0, 80),
                                   GetEncodeString(text, 80, 80),
                                   GetInt(text, 160, 3),
                                   GetInt(text, 163, 3),
                                   GetInt(text, 166, 3),
                                   GetInt(text, 169, 5),
                                   GetInt(text, 174, 3),
                                   GetInt(text, 177, 3),
                                   GetInt(text, 180, 3),
                                   GetInt(text, 183, 3),
                                   GetInt(text, 186, 3),
                                   GetInt(text, 189, 3),
                                   GetInt(text, 192, 3),
                                   GetInt(text, 195, 10),
                                   GetLong(text, 205, 6),
                                   ge.GetVenturerJob(GetInt(text, 211, 3)));
                    // The venturer just added is the last one; the HEAD_VENT_ACT and HEAD_TP lines
                    // that follow also attach to the last venturer.
                    Venturer vt = ge.GetVenturer(ge.GetVenturerCount() - 1);
                    vt.Direction = GetByte(text, 214, 3);
                    vt.Hp = GetShort(text, 217, 5);
                    vt.Mp = GetShort(text, 222, 3);
                    vt.MoveCount = GetInt(text, 225, 10);
                    vt.AbnormalCount = GetShort(text, 235, 4);
                    vt.Floor = GetInt(text, 239, 3);
                    vt.ArrivalFloor = GetInt(text, 242, 3);
                    vt.Fatigue = GetShort(text, 245, 10);
                    vt.FieldView = GetByte(text, 255, 3);
                    vt.Money = GetInt(text, 258, 10);
                    vt.TentExp = GetInt(text, 268, 6);
                    vt.AppropriateFloor = GetShort(text, 274, 3);
                    // Weapon and armour ids at 277 and 280 are added back as items unless they
                    // hold 999.
                    if (GetInt(text, 277, 3) != 999) {
                        vt.AddItem(ge.GetItem(GetInt(text, 277, 3)));
                    }
                    if (GetInt(text, 280, 3) != 999) {
                        vt.AddItem(ge.GetItem(GetInt(text, 280, 3)));
                    }
                    // バトル情報
                    if (GetInt(text, 283, 4) != 9999) {
                        vt.BattleIndex = GetInt(text, 283, 4);
                    }
                    // Resting or waiting venturers stay in ge but are not placed on a floor.
                    if (vt.Status != MainConst.STS_REST && vt.Status != MainConst.STS_WAIT) {
                        ge.Floor.AddVenturer(vt, vt.Floor);
                    }
                    ge.UseVenturerName(vt.Name);
                    break;
                case HEAD_VENT_ACT:
                    // Example payload "002005007001010": two items (5 and 7), the magic count at 3
                    // + 2 * 3 = 9 is 1, and its id at 6 + (2 + 0) * 3 = 12 is 10.
                    int iCount = GetInt(text, 0, 3);
                    if (iCount > 0) {
                        for (int j = 0; j < iCount; j++) {
                            ge.GetVenturer(ge.GetVenturerCount() - 1).AddItem(ge.GetItem(GetInt(text, 3 + j * 3, 3)));
                        }
                    }
                    int mCount = GetInt(text, 3 + iCount * 3, 3);
                    if (mCount > 0) {
                        for (int j = 0; j < mCount; j++) {
                            ge.GetVenturer(ge.GetVenturerCount() - 1).AddMagic(ge.GetMagic(GetInt(text, 6 + (iCount + j) * 3, 3)));
                        }
                    }
                    break;
                case HEAD_TP:
                    // Point j starts at 3 + j * 18; its start flag is at 18 + j * 18 and counts as
                    // true only when it reads 1.
                    for (int j = 0; j < GetInt(text, 0, 3); j++) {
                        ge.GetVenturer(ge.GetVenturerCount() - 1).AddTurningPoint(GetInt(text, 3 + j * 18, 3),
                                                                                  GetByte(text, 6 + j * 18, 3),
                                                                                  GetByte(text, 9 + j * 18, 3),
                                                                                  GetByte(text, 12 + j * 18, 3),
                                                                                  GetByte(text, 15 + j * 18, 3),
                                                                                  GetInt(text, 18 + j * 18, 3) == 1 ? true : false);
                    }
                    break;
                // Battle records are accepted and ignored.
                case HEAD_BTTL:
                    break;
                }
            }
            // After all floors are added, the floor position is reset and Up is called once for
            // each stored step, up to the floor count; a stored 2 with three floors gives two
            // calls.
            ge.Floor.Reset();
            for (int j = 0; j < ge.Floor.GetCount(); j++) {
                if (j < currentFloor) {
                    ge.Floor.Up();
                }
            }
            // Runs after every room has been restored.
            ge.SetBossMagic();
        }

        /// <summary>
        /// Writes three config lines of 200 payload characters each: game speed at 0, SE volume at
        /// 4 and music volume at 8, two digits each, with the rest filled by random hex digits. The
        /// lines are tagged 0, 1 and 2.
        /// </summary>
        public void SaveConfig() {
            ArrayList al = new ArrayList();
            StringBuilder conf = new StringBuilder();

            conf.Append(AddZero(ge.GameSpeed, 2));
            conf.Append(AddRandomNumber(198));
            al.Add(GetCodedString(0, conf.ToString()));

            conf = new StringBuilder();
            conf.Append(AddRandomNumber(4));
            conf.Append(AddZero(ge.SeVolume, 2));
            conf.Append(AddRandomNumber(194));
            al.Add(GetCodedString(1, conf.ToString()));

            conf = new StringBuilder();
            conf.Append(AddRandomNumber(8));
            conf.Append(AddZero(ge.MusicVolume, 2));
            conf.Append(AddRandomNumber(190));
            al.Add(GetCodedString(2, conf.ToString()));
            iou.WriteFile(INIT_FILE_PATH, FigureAlign(al));
        }

        public void LoadConfig() {
            if (File.Exists(INIT_FILE_PATH)) {
                int sumCount = 0;
                foreach (string line in iou.GetLineString(INIT_FILE_PATH)) {
                    string text = GetComposedString(line);
                    if (sumCount == 0) {
                        ge.GameSpeed = (byte)GetInt(text, 0, 2);
                    } else if (sumCount == 1) {
                        ge.SeVolume = (byte)GetInt(text, 4, 2);
                    } else if (sumCount == 2) {
                        ge.MusicVolume = (byte)GetInt(text, 8, 2);
                    }
                    sumCount++;
                }
            }
        }

        /* ==== ロジック ==== */
        private string AddRandomNumber(int max) {
            StringBuilder ret = new StringBuilder();
            for (int i = 0; i < max; i++) {
                ret.Append(Convert.ToString(RandomUtil.GetRandomNumber(num++) % 16, 16));
            }
            return ret.ToString();
        }

        /// <summary>
        /// Appends full-width spaces (U+3000) until str has max characters; a string already at or
        /// above max comes back unchanged; GetEncodeString removes these spaces when reading.
        /// </summary>
        private string AddSpace(string str, int max) {
            StringBuilder ret = new StringBuilder();
            ret.Append(str);
            for (int i = 0; i < max - str.Length; i++) {
                ret.Append("　");
            }
            return ret.ToString();
        }

        /// <summary>
        /// Emits head, then value from its last character to its first, with one random hex digit
        /// before each, so the final character of the result is value[0]. For example, head 183 and
        /// value "12" give "183", a digit, "2", a digit and "1", seven characters in all.
        /// </summary>
        private string GetCodedString(short head, string value) {
            StringBuilder ret = new StringBuilder();
            ret.Append(head);
            for (int i = value.Length - 1; i >= 0; i--) {
                ret.Append(Convert.ToString(RandomUtil.GetRandomNumber(num++) % 16, 16));
                ret.Append(value[i]);
            }
            return ret.ToString();
        }

        /// <summary>
        /// Pads each line to the length of the longest by inserting random digits after its first
        /// three characters. GetComposedString reads from the end of a line and the tag is read
        /// from its start, so neither is disturbed; in lines of 10 and 7 characters, the second
        /// gains 3 digits after its tag.
        /// </summary>
        private ArrayList FigureAlign(ArrayList al) {
            ArrayList na = new ArrayList();
            int max = 0;
            foreach (string str in al) {
                if (max < str.Length) {
                    max = str.Length;
                }
            }
            foreach (string str in al) {
                string head = str.Substring(0, 3);
                na.Add(head + AddRandomNumber(max - str.Length) + str.Substring(3));
            }
            return na;
        }

        /// <summary>
        /// Clamps negatives to 0 and left-pads with zeros to len, so (7, 3) gives "007" and (-5, 3)
        /// gives "000". A value with more digits than len is written whole, so each caller's width
        /// must fit its value range for later offsets to stay correct.
        /// </summary>
        private string AddZero(long value, int len) {
            if (value < 0) {
                value = 0;
            }
            StringBuilder ret = new StringBuilder();
            for (int i = 0; i < len - value.ToString().Length; i++) {
                ret.Append("0");
            }
            ret.Append(value);
            return ret.ToString();
        }

        /// <summary>
        /// Each UTF-16LE byte becomes two lowercase hex digits, with a leading zero for bytes under
        /// 16, so "A" becomes "4100".
        /// </summary>
        private string GetStringToByte(string value) {
            StringBuilder ret = new StringBuilder();
            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(value);
            for (int i = 0; i < bytes.Length; i++) {
                if (bytes[i] < 16) {
                    ret.Append("0");
                }
                ret.Append(Convert.ToString(bytes[i], 16));
            }
            return ret.ToString();
        }

        /// <summary>
        /// Takes every second character starting from the last, which undoes GetCodedString. For
        /// "183a2f1" it reads indices 6, 4, 2 and 0 and returns "1231". The payload "12" comes
        /// first, and the characters picked up from padding and the tag trail after it, beyond the
        /// fields being parsed.
        /// </summary>
        private string GetComposedString(string str) {
            StringBuilder ret = new StringBuilder();
            for (int i = str.Length - 1; i >= 0; i -= 2) {
                ret.Append(str[i]);
            }
            return ret.ToString();
        }

        /// <summary>
        /// Decodes from st to the end of str; -1 stands for no length limit.
        /// </summary>
        private string GetEncodeString(string str, int st) {
            return GetEncodeString(str, st, -1);
        }

        /// <summary>
        /// Reads pairs of hex digits into bytes, decodes them as UTF-16LE and drops the full-width
        /// spaces AddSpace added, so "41004200" gives "AB"; an odd trailing digit is dropped by the
        /// integer division.
        /// </summary>
        private string GetEncodeString(string str, int st, int len) {
            string sData = len == -1 ? str.Substring(st) : str.Substring(st, len);
            byte[] bData = new byte[sData.Length / 2];
            int sum = 0;
            int sumSum = 0;
            while (sum < sData.Length / 2) {
                bData[sum] = Convert.ToByte(sData.Substring(sumSum, 2), 16);
                sum++;
                sumSum += 2;
            }
            return System.Text.Encoding.Unicode.GetString(bData).Replace("　", "");
        }

        /// <summary>
        /// Each fixed-width parser reads len characters at st; leading zeros are accepted, and the
        /// target type limits the value, so a byte field reading "300" throws.
        /// </summary>
        private byte GetByte(string str, int st, int len) {
            return byte.Parse(str.Substring(st, len));
        }

        private short GetShort(string str, int st, int len) {
            return short.Parse(str.Substring(st, len));
        }

        private int GetInt(string str, int st, int len) {
            return int.Parse(str.Substring(st, len));
        }

        private long GetLong(string str, int st, int len) {
            return long.Parse(str.Substring(st, len));
        }

        /* 各データ */
        public void LoadRoomTreasure() {
            foreach (string line in iou.GetLineString(TREASURE_FILE_PATH)) {
                string text = GetComposedString(line);
                ge.AddRoomTreasure(GetEncodeString(text, 0, 80),
                                   GetEncodeString(text, 80, 40),
                                   GetInt(text, 120, 5),
                                   short.Parse(GetEncodeString(text, 125, 12)),
                                   GetShort(text, 138, 5),
                                   GetByte(text, 143, 3));
            }
        }

        /// <summary>
        /// Each trap line holds two hex texts of 80 and 40 digits, followed by fixed-width numbers
        /// from offset 120 to 159.
        /// </summary>
        public void LoadRoomTrap() {
            foreach (string line in iou.GetLineString(TRAP_FILE_PATH)) {
                string text = GetComposedString(line);
                ge.AddRoomTrap(GetEncodeString(text, 0, 80),
                               GetEncodeString(text, 80, 40),
                               GetByte(text, 120, 3),
                               GetByte(text, 123, 3),
                               GetByte(text, 126, 3),
                               GetShort(text, 129, 4),
                               GetShort(text, 133, 4),
                               GetShort(text, 137, 4),
                               GetShort(text, 141, 4),
                               GetByte(text, 145, 3),
                               GetShort(text, 148, 4),
                               GetShort(text, 152, 3),
                               GetShort(text, 155, 5));
            }
        }

        /// <summary>
        /// The file mixes venturer names (text plus a four-digit number) and jobs (two texts plus
        /// ten three-digit values), told apart by the tag.
        /// </summary>
        public void LoadVenturer() {
            foreach (string line in iou.GetLineString(VENTURER_FILE_PATH)) {
                string text = GetComposedString(line);
                switch (GetInt(line, 0, 3)) {
                case HEAD_NAME:
                    ge.AddVenturerName(GetEncodeString(text, 0, 80), GetInt(text, 80, 4));
                    break;
                case HEAD_JOB:
                    ge.AddVenturerJob(GetEncodeString(text, 0, 80),
                                      GetEncodeString(text, 80, 40),
                                      GetByte(text, 120, 3),
                                      GetByte(text, 123, 3),
                                      GetByte(text, 126, 3),
                                      GetByte(text, 129, 3),
                                      GetByte(text, 132, 3),
                                      GetByte(text, 135, 3),
                                      GetByte(text, 138, 3),
                                      GetByte(text, 141, 3),
                                      GetByte(text, 144, 3),
                                      GetByte(text, 147, 3));
                    break;
                }
            }
        }

        /// <summary>
        /// Each boss line ends with a magic list attached to the boss just added; the family and
        /// magic ids are looked up among entries that LoadRoomNest and LoadAction add to ge.
        /// </summary>
        public void LoadRoomBoss() {
            foreach (string line in iou.GetLineString(BOSS_FILE_PATH)) {
                string text = GetComposedString(line);
                ge.AddRoomBoss(GetEncodeString(text, 0, 80),
                               GetEncodeString(text, 80, 40),
                               GetInt(text, 120, 5),
                               GetInt(text, 125, 3),
                               GetInt(text, 128, 3),
                               GetInt(text, 131, 3),
                               GetInt(text, 134, 5),
                               GetInt(text, 139, 1),
                               GetInt(text, 140, 1),
                               GetInt(text, 141, 5),
                               GetInt(text, 146, 2),
                               GetInt(text, 148, 6),
                               ge.GetMonsterFamily(GetInt(text, 154, 3)));
                // The magic count is at offset 157, and id j at 160 + j * 3.
                int mCount = GetInt(text, 157, 3);
                for (int j = 0; j < mCount; j++) {
                    ge.GetRoomBoss(ge.GetRoomBossCount() - 1).GetBossData().AddMagic(ge.GetMagic(GetInt(text, 160 + j * 3, 3)));
                }
            }
        }

        /// <summary>
        /// Family lines hold three 80-digit texts; a monster line looks up its family by id and
        /// ends with a magic count at 162 and ids at 165 + j * 3, attached to the nest just added.
        /// </summary>
        public void LoadRoomNest() {
            foreach (string line in iou.GetLineString(MONSTER_FILE_PATH)) {
                string text = GetComposedString(line);
                switch (GetInt(line, 0, 3)) {
                case HEAD_FAMILY:
                    ge.AddMonsterFamily(GetEncodeString(text, 0, 80),
                                         GetEncodeString(text, 80, 80),
                                         GetEncodeString(text, 160, 80));
                    break;
                case HEAD_MONSTER:
                    ge.AddRoomNest(GetEncodeString(text, 0, 80),
                                   GetEncodeString(text, 80, 40),
                                   ge.GetMonsterFamily(GetInt(text, 120, 3)),
                                   GetInt(text, 123, 5),
                                   GetInt(text, 128, 3),
                                   GetInt(text, 131, 3),
                                   GetInt(text, 134, 3),
                                   GetInt(text, 137, 5),
                                   GetInt(text, 142, 5),
                                   GetInt(text, 147, 5),
                                   GetInt(text, 152, 2),
                                   GetInt(text, 154, 6),
                                   GetInt(text, 160, 1),
                                   GetInt(text, 161, 1));
                    int mCount = GetInt(text, 162, 3);
                    for (int j = 0; j < mCount; j++) {
                        ge.GetRoomNest(ge.GetRoomNestCount() - 1).GetMonsterData().AddMagic(ge.GetMagic(GetInt(text, 165 + j * 3, 3)));
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Items and magic share one layout: an 80-digit name, then numbers at offsets 80, 83, 85
        /// and 88.
        /// </summary>
        public void LoadAction() {
            foreach (string line in iou.GetLineString(ACTION_FILE_PATH)) {
                string text = GetComposedString(line);
                switch (GetInt(line, 0, 3)) {
                case HEAD_ITEM:
                    ge.AddItem(GetEncodeString(text, 0, 80),
                               GetInt(text, 80, 3),
                               GetInt(text, 83, 2),
                               GetInt(text, 85, 3),
                               GetInt(text, 88, 7));
                    break;
                case HEAD_MAGIC:
                    ge.AddMagic(GetEncodeString(text, 0, 80),
                                GetInt(text, 80, 3),
                                GetInt(text, 83, 2),
                                GetInt(text, 85, 3),
                                GetInt(text, 88, 7));
                    break;
                }
            }
        }

        /// <summary>
        /// Both record kinds begin with a five-digit event index. Info lines give the kind at 5 and
        /// a next flag at 8. Message lines give 240 hex digits of text, which is 60 characters.
        /// </summary>
        public void LoadEvent() {
            foreach (string line in iou.GetLineString(EVENT_FILE_PATH)) {
                string text = GetComposedString(line);
                int eventIndex = GetInt(text, 0, 5);
                switch (GetInt(line, 0, 3)) {
                case HEAD_EVENT_INFO:
                    byte eventKind = GetByte(text, 5, 3);
                    bool isNext = GetInt(text, 8, 1) == 1 ? true : false;
                    ge.AddEvent(eventKind, isNext);
                    break;
                case HEAD_EVENT_MSG:
                    ge.AddEventMessage(eventIndex, GetEncodeString(text, 5, 240));
                    break;
                }
            }
        }
    }
}
