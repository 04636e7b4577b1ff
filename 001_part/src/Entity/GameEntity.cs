namespace MakeDungeon.Entity
{
    using System.Collections;

    /// <summary>
    /// ゲーム全体で使用するパラメータの情報を格納する クラス です。
    /// </summary>
    public class GameEntity
    {
        /// <summary>
        /// Kind values are stored in EventData.Kind and compared by IsMatchEventKind. 0 is not one
        /// of them, so a zero kind matches no event type.
        /// </summary>
        private const byte EVENT_NORMAL = 1; // イベント種類:ノーマル
        private const byte EVENT_SELECT = 2; // イベント種類:セレクト
        private const byte EVENT_ANOTHER = 3; // イベント種類:アナザー

        private ArrayList roomNest; // 部屋:魔物の巣 の情報
        private ArrayList roomBoss; // 部屋:ボス の情報
        private ArrayList roomTrap; // 部屋:罠 の情報
        private ArrayList roomTreasure; // 部屋:宝物庫 の情報
        private ArrayList items, magics; // 道具、魔法 の情報
        private ArrayList venturerJob; // 冒険者の職業情報
        private ArrayList monsterFamily; // モンスターの親族情報
        private ArrayList venturerNames; // 冒険者の名前情報
        private ArrayList venturers; // 冒険者情報
        private short arrivalFloor;  // 到達階
        private BattleAction battleAction; // 戦闘に関する情報
        private Floor floor; // フロア
        private int scenario; // シナリオ
        private int exp; // 経験値
        private short famous; // 有名度
        private long gameTime;  // ゲーム内で経過した分数を格納
        /// <summary>
        /// The setter below does not enforce the lower bound of 1.
        /// </summary>
        private byte gameSpeed; // 時間を進める速度(1 ～)
        private long mana; // 魔元
        private byte musicVolume; // ＢＧＭの音量
        private byte seVolume; // ＳＥの音量
        /// <summary>
        /// Stored independently. Nothing in this class keeps it in step with GetYear(), which is
        /// computed from gameTime.
        /// </summary>
        private short year; // 成立何年目か
        private short deadCount; // 死亡回数
        private string imagePath; // 画像フォルダ のパス
        private ArrayList saveList; // セーブファイルの情報
        private ArrayList eventList; // イベント情報

        /// <summary>
        /// 到達階を取得 再設定 します。
        /// </summary>
        public short ArrivalFloor
        {
            get { return arrivalFloor; }
            set { arrivalFloor = value; }
        }

        /// <summary>
        /// フロアを取得 します。
        /// </summary>
        public Floor Floor
        {
            get { return floor; }
        }

        /// <summary>
        /// 戦闘に関する情報を取得 します。
        /// </summary>
        public BattleAction BattleAction
        {
            get { return battleAction; }
        }

        /// <summary>
        /// シナリオを取得 再設定 します。
        /// </summary>
        public int Scenario
        {
            get { return scenario; }
            set { scenario = value; }
        }

        /// <summary>
        /// 経験値を取得 再設定 します。
        /// </summary>
        public int Exp
        {
            get { return exp; }
            set { exp = value; }
        }

        /// <summary>
        /// 有名度を取得 再設定 します。
        /// </summary>
        public short Famous
        {
            get { return famous; }
            set { famous = value; }
        }

        /// <summary>
        /// ゲーム内で経過した分数を取得 再設定 します。
        /// </summary>
        public long GameTime
        {
            get { return gameTime; }
            set { gameTime = value; }
        }

        /// <summary>
        /// 時間を進める速度を取得 再設定 します。
        /// </summary>
        public byte GameSpeed
        {
            get { return gameSpeed; }
            set { gameSpeed = value; }
        }

        /// <summary>
        /// 魔元を取得 再設定 します。
        /// </summary>
        public long Mana
        {
            get { return mana; }
            set { mana = value; }
        }

        /// <summary>
        /// ＢＧＭの音量を取得 再設定 します。
        /// </summary>
        public byte MusicVolume
        {
            get { return musicVolume; }
            set { musicVolume = value; }
        }

        /// <summary>
        /// ＳＥの音量を取得 再設定 します。
        /// </summary>
        public byte SeVolume
        {
            get { return seVolume; }
            set { seVolume = value; }
        }

        /// <summary>
        /// 成立何年目かを取得 再設定 します。
        /// </summary>
        public short Year
        {
            get { return year; }
            set { year = value; }
        }

        /// <summary>
        /// 死亡回数を取得 再設定 します。
        /// </summary>
        public short DeadCount
        {
            get { return deadCount; }
            set { deadCount = value; }
        }

        /// <summary>
        /// 画像フォルダ のパスを取得 します。
        /// </summary>
        public string ImagePath
        {
            get { return imagePath; }
        }

        /// <summary>
        /// コンストラクタ です。
        /// ゲーム全体情報格納クラス のインスタンスを初期化します。
        /// </summary>
        public GameEntity()
        {
            // The image folder path is relative and uses a Windows separator, and no setter is
            // exposed.
            imagePath = "data\\image";
            famous = 0; // 有名度 を 0 に設定します。
            gameTime = 0; // ゲーム内で経過した分数 を 0 に設定します。
            gameSpeed = 1; // 時間の進む速度 を 1 に設定します。
            // New games start with 10000 mana. musicVolume, seVolume, year and scenario are not
            // set here, so they keep their default of 0.
            mana = 10000; // 魔元 = 10000 を設定します。
            deadCount = 0;
            arrivalFloor = 0;

            floor = new Floor();
            battleAction = new BattleAction();

            // Every list is created here, so the getters never see a null list. InitEx later
            // recreates most of them but not venturers or saveList.
            roomBoss = new ArrayList();
            roomNest = new ArrayList();
            roomTrap = new ArrayList();
            roomTreasure = new ArrayList();
            items = new ArrayList();
            magics = new ArrayList();
            venturers = new ArrayList();
            venturerJob = new ArrayList();
            venturerNames = new ArrayList();
            monsterFamily = new ArrayList();
            saveList = new ArrayList();
            eventList = new ArrayList();
        }

        // 初期化処理クラス群
        public void InitEx()
        {
            items = new ArrayList();
            magics = new ArrayList();
            venturerJob = new ArrayList();
            venturerNames = new ArrayList();
            monsterFamily = new ArrayList();
            roomBoss = new ArrayList();
            roomNest = new ArrayList();
            roomTrap = new ArrayList();
            roomTreasure = new ArrayList();
            eventList = new ArrayList();
        }

        public void InitFloor()
        {
            // Creates a new instance. A Floor reference obtained earlier through the Floor
            // property keeps pointing at the old object.
            floor = new Floor();
        }

        public void InitBattleAction()
        {
            // Same as InitFloor: references to the previous BattleAction are not updated.
            battleAction = new BattleAction();
        }

        public void InitVenturer()
        {
            venturers = new ArrayList();
        }

        /// <summary>
        /// ゲームフラグ(各イベントの実行状態) を初期化。
        /// </summary>
        public void InitGameFlag()
        {
            for (int i = 0; i < GetEventCount(); i++)
            {
                GetEventData(i).IsExec = false;
            }
        }

        /// <summary>
        /// 指定した index の EventData を取得 します。
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>対応した EventData </returns>
        private EventData GetEventData(int index)
        {
            // An index outside the event list throws ArgumentOutOfRangeException. Every event
            // accessor below inherits this.
            return (EventData)eventList[index];
        }

        /// <summary>
        /// 指定した index に対応したイベントが、
        /// ノーマルかどうか判定 します。
        /// <para>
        /// ノーマル とはイベント実行後に
        /// メニューを閉じてマップへ戻すイベントの事です。
        /// </para>
        /// </summary>
        /// <param name="index"></param>
        /// <returns>ノーマル の場合、 true。</returns>
        public bool IsEventNormal(int index)
        {
            return IsMatchEventKind(index, EVENT_NORMAL);
        }

        /// <summary>
        /// 指定した index に対応したイベントが、
        /// セレクト かどうか判定 します。
        /// <para>
        /// セレクト とは 選択肢によって 式文 を実行する
        /// イベントの事です。
        /// </para>
        /// </summary>
        /// <param name="index"></param>
        /// <returns>セレクト の場合、 true。</returns>
        public bool IsEventSelect(int index)
        {
            return IsMatchEventKind(index, EVENT_SELECT);
        }

        /// <summary>
        /// 指定した index に対応したイベントが、
        /// アナザー かどうか判定 します。
        /// <para>
        /// ※アナザー とは選択肢を選んた 
        /// その先の選択肢の事を指します。
        /// </para>
        /// </summary>
        /// <param name="index"></param>
        /// <returns>アナザー の場合、 true。</returns>
        public bool IsEventAnother(int index)
        {
            return IsMatchEventKind(index, EVENT_ANOTHER);
        }

        /// <summary>
        /// Compares against the kind stored when the event was added.
        /// </summary>
        private bool IsMatchEventKind(int index, byte kind)
        {
            return GetEventData(index).Kind == kind;
        }

        /// <summary>
        /// 次のイベントを実行するか判定 します。
        /// <para>
        /// ※アナザー は含まれない。
        /// </para>
        /// </summary>
        /// <param name="index"></param>
        /// <returns>次のイベントを実行する場合、 true。</returns>
        /// <seealso cref="IsEventAnother"/>
        public bool IsExecNextEvent(int index)
        {
            return GetEventData(index).IsNext;
        }

        /// <summary>
        /// 指定した index に対応した イベントの種類 を取得します。
        /// </summary>
        /// <param name="index"></param>
        /// <returns>対応した イベントの種類。</returns>
        public byte GetEventKind(int index)
        {
            return GetEventData(index).Kind;
        }

        /// <summary>
        /// 指定した index に対応した イベント が
        /// 実行済か確認 します。
        /// </summary>
        /// <param name="index"></param>
        /// <returns>イベント が実行済かどうか。</returns>
        public bool IsEventExec(int index)
        {
            return GetEventData(index).IsExec;
        }

        public void EventExec(int index)
        {
            GetEventData(index).IsExec = true;
        }

        public string GetEventMessage(int index, int line)
        {
            return GetEventData(index).GetMessage(line);
        }

        public int GetEventMessageLine(int index)
        {
            return GetEventData(index).GetCount();
        }

        public int GetEventCount()
        {
            return eventList.Count;
        }

        public void AddEventNormal(bool isNext, string[] msg)
        {
            AddEvent(EVENT_NORMAL, isNext, msg);
        }

        public void AddEventSelect(bool isNext, string[] msg)
        {
            AddEvent(EVENT_SELECT, isNext, msg);
        }

        /// <summary>
        /// アナザー を添加 します。
        /// </summary>
        /// <seealso cref="IsEventAnother"/>
        public void AddEventAnother()
        {
            AddEvent(EVENT_ANOTHER, true, null);
        }

        /// <summary>
        /// イベント最終文（結果文）を添加します。
        /// </summary>
        /// <param name="index"></param>
        /// <param name="msg"></param>
        public void AddEventMessage(int index, string msg)
        {
            GetEventData(index).AddMessage(msg);
        }

        /// <summary>
        /// Any kind value is accepted. A kind outside 1 to 3 matches none of IsEventNormal,
        /// IsEventSelect or IsEventAnother.
        /// </summary>
        public void AddEvent(byte kind, bool isNext)
        {
            eventList.Add(new EventData(kind, isNext));
        }

        /// <summary>
        /// The messages go to the last event, which is the one added just above, because AddEvent
        /// always appends. A null or empty msg leaves the event with no message lines.
        /// </summary>
        private void AddEvent(byte kind, bool isNext, string[] msg)
        {
            AddEvent(kind, isNext);

            if ((msg != null) && (msg.Length > 0))
            {
                for (int i = 0; i < msg.Length; i++)
                {
                    GetEventData(GetEventCount() - 1).AddMessage(msg[i]);
                }
            }
        }

        /// <summary>
        /// 冒険者情報 を追加します。
        /// </summary>
        /// <param name="charNm">表示キャラ名</param>
        /// <param name="imgNm">画像ファイル名</param>
        /// <param name="lv">レベル</param>
        /// <param name="kind">冒険者の種類</param>
        /// <param name="search">捜索能力</param>
        /// <param name="hp">HP</param>
        /// <param name="mp">MP</param>
        /// <param name="agi">素早さ</param>
        /// <param name="x">X 座標</param>
        /// <param name="y">Y 座標</param>
        /// <param name="sts">状態</param>
        /// <param name="atk">攻撃力</param>
        /// <param name="def">防御力</param>
        /// <param name="fit">気力</param>
        /// <param name="exp">経験値</param>
        public void AddVenturer(string charNm, string imgNm, int lv, int kind, int search, int hp, int mp, int agi,
                                int x, int y, int sts, int atk, int def, int fit, long exp, Character.VenturerJob job)
        {
            // The venturer's id is the current venturer count, and it is taken before the add. lv
            // is cast to short and wraps if it is out of range.
            venturers.Add(new Character.Venturer(GetVenturerCount(), charNm, imgNm, (short)lv,
                                    kind, search, hp, mp, agi, x, y, sts, atk, def, fit, exp, job));
        }

        /// <summary>
        /// 部屋:魔物の巣 情報 を登録します。
        /// </summary>
        /// <param name="name">部屋名称</param>
        /// <param name="imageName">モンスター画像ファイル名</param>
        /// <param name="mf">親族種族 モンスター画像ファイル名</param>
        /// <param name="hp">モンスター HP</param>
        /// <param name="agi">モンスター 素早さ</param>
        /// <param name="atk">モンスター 攻撃力</param>
        /// <param name="def">モンスター 防御力</param>
        /// <param name="maxCount">モンスター 生成最大数</param>
        /// <param name="speed">生成スピード</param>
        /// <param name="exp">モンスターを倒した時の報酬経験値</param>
        /// <param name="cost">部屋 建設時のコスト</param>
        /// <param name="mana">生成時のマナ消費量</param>
        /// <param name="wid">部屋 横幅</param>
        /// <param name="dep">部屋 縦幅</param>
        public void AddRoomNest(string name, string imageName, Character.MonsterFamily mf, int hp, int agi, int atk, int def,
                                int maxCount, int speed, long exp, int cost, int mana, int wid, int dep)
        {
            // The room and its monster both take roomNest.Count before the add as their id, which
            // makes the id equal the list index. The final false is the only difference from the
            // monster built in AddRoomBoss. The width, depth, cost and mana casts wrap
            // out-of-range values without an error.
            roomNest.Add(new Room.RoomNest(roomNest.Count, new Character.Monster(roomNest.Count, name,
                                           imageName, hp, agi, atk, def, exp, mf, false), maxCount, speed,
                                           (byte)wid, (byte)dep, (short)cost, (short)mana));
        }

        /// <summary>
        /// 部屋:宝物庫 情報を登録します。
        /// </summary>
        /// <param name="name">部屋名称</param>
        /// <param name="imageName">アイテム画像ファイル名</param>
        /// <param name="speed">アイテム生成スピード</param>
        /// <param name="cost">部屋 建設時のコスト</param>
        /// <param name="mana">生成時のマナ消費量</param>
        /// <param name="rank">アイテムのランク</param>
        public void AddRoomTreasure(string name, string imageName, int speed, short cost, short mana, byte rank)
        {
            // Every treasure room is created with the two literal 1 arguments. Only speed, cost,
            // mana and rank vary.
            roomTreasure.Add(new Room.RoomTreasure(roomTreasure.Count, name, imageName,
                             1, 1, speed, cost, mana, rank));
        }

        /// <summary>
        /// 部屋:ボス 情報を登録します。
        /// </summary>
        /// <param name="name">部屋名称</param>
        /// <param name="imageName">モンスター画像ファイル名</param>
        /// <param name="hp">モンスター HP</param>
        /// <param name="agi">モンスター 素早さ</param>
        /// <param name="atk">モンスター 攻撃力</param>
        /// <param name="def">モンスター 防御力</param>
        /// <param name="speed">行動スピード</param>
        /// <param name="width">部屋 横幅</param>
        /// <param name="height">部屋 縦幅</param>
        /// <param name="cost">部屋 建設時のコスト</param>
        /// <param name="mana">部屋 生成時のマナ消費量</param>
        public void AddRoomBoss(string name, string imageName, int hp, int agi, int atk, int def, int speed,
                                int width, int height, long exp, int cost, int mana, Character.MonsterFamily mf)
        {
            // The id is the list position before the add, and the monster gets the same id. The
            // final true is what separates this monster from a nest monster.
            roomBoss.Add(new Room.RoomBoss(roomBoss.Count, new Character.Monster(roomBoss.Count,
                         name, imageName, hp, agi, atk, def, exp, mf, true), (byte)width,
                         (byte)height, speed, (short)cost, (short)mana));
        }

        /// <summary>
        /// 部屋:罠 情報を登録します。
        /// </summary>
        /// <param name="name">部屋名称</param>
        /// <param name="imageName">モンスター画像ファイル名</param>
        /// <param name="kind">罠の種類</param>
        /// <param name="width">部屋 横幅</param>
        /// <param name="height">部屋 縦幅</param>
        /// <param name="speed">罠 生成スピード</param>
        /// <param name="power">罠 パワー</param>
        /// <param name="period">罠 効果維持期間</param>
        /// <param name="difficulty">難易度（解除難易度）</param>
        /// <param name="lv">レベル</param>
        /// <param name="motion">モーション</param>
        /// <param name="cost">部屋 建設時のコスト</param>
        /// <param name="mana">生成時のマナ消費量</param>
        public void AddRoomTrap(string name, string imageName, byte kind, byte width, byte height, int speed,
                                short power, short period, short difficulty, byte lv,
                                short motion, short cost, short mana)
        {
            roomTrap.Add(new Room.RoomTrap(roomTrap.Count, name, imageName, kind, width, height, speed,
                power, period, difficulty, lv, motion, cost, mana));
        }

        /// <summary>
        /// 道具（アイテム）情報を登録します。
        /// </summary>
        /// <param name="name">アイテム名</param>
        /// <param name="kind">アイテムの種類</param>
        /// <param name="rank">アイテムのランク</param>
        /// <param name="power">アイテムの効果</param>
        /// <param name="price">アイテムの値段</param>
        public void AddItem(string name, int kind, int rank, int power, int price)
        {
            // The arguments are reordered for ActionCommand: rank and power come before kind. Keep
            // this mapping in mind if either signature changes.
            items.Add(new ActionCommand(items.Count, name, rank, power, kind, price));
        }

        public void AddMagic(string name, int kind, int rank, int power, int price)
        {
            // Same argument order as AddItem. The id is the list position, so a magic's id equals
            // its GetMagic index.
            magics.Add(new ActionCommand(magics.Count, name, rank, power, kind, price));
        }

        /// <summary>
        /// 戦闘管理クラス で管理する情報数を返す
        /// </summary>
        /// <returns>情報数</returns>
        public int GetBattleActionCount()
        {
            return battleAction.GetCount();
        }

        /// <summary>
        /// 指定した index の 戦闘情報を削除 します。
        /// </summary>
        /// <param name="index">削除する対象の index</param>
        public void RemoveBattle(int index)
        {
            battleAction.RemoveBattle(index);
        }

        /// <summary>
        /// 指定した index に対応した 戦闘するモンスター を取得します。
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>対応した 戦闘する モンスター</returns>
        public Character.Monster GetBattleActionMonster(int index)
        {
            return battleAction.GetMonster(index);
        }

        /// <summary>
        /// 指定した index に対応した 戦闘する 冒険者  を取得します。
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>対応した 戦闘する 冒険者 </returns>
        public Character.Venturer GetBattleActionVenturer(int index)
        {
            return battleAction.GetVenturer(index);
        }

        /// <summary>
        /// 戦闘の回数を取得します。
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>戦闘の回数</returns>
        public int GetBattleTime(int index)
        {
            return battleAction.GetBattleCount(index);
        }

        /// <summary>
        /// ひとつ戦闘時間を進めます。
        /// </summary>
        /// <param name="index"></param>
        public void PastBattleActionTime(int index)
        {
            battleAction.BattleCountUp(index);
        }

        /// <summary>
        /// 指定した index の モンスター が行動の実行タイミングか確認 します。
        /// </summary>
        /// <param name="index"></param>
        /// <returns>指定した index の モンスター が行動の実行タイミングの場合、 true  </returns>
        public bool IsBattleActionMonster(int index)
        {
            return battleAction.IsActionMonster(index);
        }

        /// <summary>
        /// 指定した index の 冒険者  が行動の実行タイミングか確認 します。
        /// </summary>
        /// <param name="index"></param>
        /// <returns>指定した index の 冒険者 が行動の実行タイミングの場合、 true  </returns>
        public bool IsBattleActionVenturer(int index)
        {
            return battleAction.IsActionVenturer(index);
        }

        /// <summary>
        /// 部屋:ボス 情報の数を取得 します。
        /// </summary>
        /// <returns>部屋:ボス の数</returns>
        public int GetRoomBossCount()
        {
            return roomBoss.Count;
        }

        /// <summary>
        /// 指定した index に対応した 部屋:ボス 情報 を取得 します。
        /// </summary>
        /// <param name="index">index</param>
        /// <returns> 部屋:ボス 情報</returns>
        public Room.RoomBoss GetRoomBoss(int index)
        {
            return (Room.RoomBoss)roomBoss[index];
        }

        /// <summary>
        /// 部屋:魔物の巣 情報の数を取得 します。
        /// </summary>
        /// <returns>部屋:魔物の巣 の数</returns>
        public int GetRoomNestCount()
        {
            return roomNest.Count;
        }

        /// <summary>
        /// 指定した index に対応した 部屋:魔物の巣 情報 を取得 します。
        /// </summary>
        /// <param name="index">index</param>
        /// <returns> 部屋:魔物の巣 情報</returns>
        public Room.RoomNest GetRoomNest(int index)
        {
            return (Room.RoomNest)roomNest[index];
        }

        /// <summary>
        /// 部屋: 罠 情報の数を取得 します。
        /// </summary>
        /// <returns>部屋:罠 の数</returns>
        public int GetRoomTrapCount()
        {
            return roomTrap.Count;
        }

        /// <summary>
        /// 指定した index に対応した 部屋:罠 情報 を取得 します。
        /// </summary>
        /// <param name="index">index</param>
        /// <returns> 部屋:罠 情報</returns>
        public Room.RoomTrap GetRoomTrap(int index)
        {
            return (Room.RoomTrap)roomTrap[index];
        }

        /// <summary>
        /// 部屋: 宝物庫 情報の数を取得 します。
        /// </summary>
        /// <returns>部屋:宝物庫 の数</returns>
        public int GetRoomTreasureCount()
        {
            return roomTreasure.Count;
        }

        /// <summary>
        /// 指定した index に対応した 部屋:宝物庫 情報 を取得 します。
        /// </summary>
        /// <param name="index">index</param>
        /// <returns> 部屋:宝物庫 情報</returns>
        public Room.RoomTreasure GetRoomTreasure(int index)
        {
            return (Room.RoomTreasure)roomTreasure[index];
        }

        /// <summary>
        /// 冒険者情報 の数を取得 します。
        /// </summary>
        /// <returns> 冒険者情報 の数</returns>
        public int GetVenturerCount()
        {
            return venturers.Count;
        }

        /// <summary>
        /// 指定した index に対応した 冒険者情報 を取得 します。
        /// </summary>
        /// <param name="index">index</param>
        /// <returns> 冒険者情報</returns>
        public Character.Venturer GetVenturer(int index)
        {
            return (Character.Venturer)venturers[index];
        }

        /// <summary>
        /// 道具情報 の数を取得 します。
        /// </summary>
        /// <returns>道具情報 の数</returns>
        public int GetItemCount()
        {
            return items.Count;
        }

        /// <summary>
        /// 指定した index に対応した 道具情報 を取得 します。
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>道具情報</returns>
        public ActionCommand GetItem(int index)
        {
            return (ActionCommand)items[index];
        }

        /// <summary>
        /// 魔法情報 の数を取得 します。
        /// </summary>
        /// <returns>魔法情報 の数</returns>
        public int GetMagicCount()
        {
            return magics.Count;
        }

        /// <summary>
        /// 指定した index に対応した 魔法情報 を取得 します。
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>魔法情報</returns>
        public ActionCommand GetMagic(int index)
        {
            return (ActionCommand)magics[index];
        }

        /// <summary>
        /// 冒険者職業 情報 を登録します。
        /// </summary>
        /// <param name="name">職業名</param>
        /// <param name="imageName">画像パス</param>
        public void AddVenturerJob(string name, string imageName, byte hp, byte mp, byte agi,
                                    byte atk, byte def, byte dHp, byte dMp, byte dAgi, byte dAtk, byte dDef)
        {
            // Uses the same rule: the id equals the position in the list.
            venturerJob.Add(new Character.VenturerJob(GetVenturerJobCount(),
                                                    name, imageName, hp, mp, agi, atk, def,
                                                    dHp, dMp, dAgi, dAtk, dDef));
        }

        /// <summary>
        /// 冒険者職業情報 の数を取得 します。
        /// </summary>
        /// <returns>冒険者職業情報 の数</returns>
        public int GetVenturerJobCount()
        {
            return venturerJob.Count;
        }

        /// <summary>
        /// 指定した index に対応した 冒険者職業情報 を取得 します。
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>冒険者職業情報</returns>
        public Character.VenturerJob GetVenturerJob(int index)
        {
            return (Character.VenturerJob)venturerJob[index];
        }

        public void AddVenturerName(string name, int kind)
        {
            venturerNames.Add(new VenturerName(name, (byte)kind));
        }

        /// <summary>
        /// 指定した index における冒険者情報 の使用有無 を取得 します。
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>使用有無</returns>
        public bool IsUseVenturerName(int index)
        {
            return GetVenturerNameData(index).IsUse;
        }

        /// <summary>
        /// 指定した index における冒険者情報 の 使用有無を 使用する 状態に更新できます。
        /// </summary>
        /// <param name="index">index</param>
        public void UseVenturerName(int index)
        {
            GetVenturerNameData(index).IsUse = true;
        }

        /// <summary>
        /// 指定した名称にマッチしている冒険者名前情報の使用有無を
        /// 「使用する」状態に更新できます。
        /// </summary>
        /// <param name="name">冒険者名称</param>
        public void UseVenturerName(string name)
        {
            for (int i = 0; i < GetVenturerNameCount(); i++)
            {
                if (GetVenturerName(i).Equals(name))
                {
                    UseVenturerName(i);

                    return;
                }
            }
        }

        /// <summary>
        /// 冒険者名前情報した数を取得 します。
        /// </summary>
        /// <returns>冒険者名前情報の数</returns>
        public int GetVenturerNameCount()
        {
            return venturerNames.Count;
        }

        /// <summary>
        /// 指定した index に存在する冒険者名を取得 します。
        /// </summary>
        /// <param name="index"></param>
        /// <returns>冒険者名</returns>
        public string GetVenturerName(int index)
        {
            return GetVenturerNameData(index).Name;
        }

        /// <summary>
        /// 指定した index にマッチする冒険者の種別を取得 します。
        /// </summary>
        /// <param name="index"></param>
        /// <returns>冒険者種別</returns>
        public byte GetVenturerKind(int index)
        {
            return GetVenturerNameData(index).Kind;
        }

        /// <summary>
        /// 冒険者名リスト内の使用有無を初期化 します。
        /// <para>
        /// このメソッドを実行すると設定されていた使用有無が
        /// 初期状態 = 未使用 に戻るので注意して使用する必要があります。
        /// </para>
        /// </summary>
        public void InitVenturerName()
        {
            for (int i = 0; i < GetVenturerNameCount(); i++)
            {
                GetVenturerNameData(i).IsUse = false;
            }
        }

        /// <summary>
        /// 指定した index に存在する冒険者名情報を取得 します。
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>冒険者名情報</returns>
        private VenturerName GetVenturerNameData(int index)
        {
            return (VenturerName)venturerNames[index];
        }

        /// <summary>
        /// モンスター親族情報の個数 を取得 します。
        /// </summary>
        /// <returns>モンスター親族情報の個数</returns>
        public int GetMonsterFamilyCount()
        {
            return monsterFamily.Count;
        }

        /// <summary>
        /// 指定した index に対応したモンスター親族情報 を取得 します。
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>モンスター親族情報</returns>
        public Character.MonsterFamily GetMonsterFamily(int index)
        {
            return (Character.MonsterFamily)monsterFamily[index];
        }

        public void AddMonsterFamily(string name, string nestName, string imageName)
        {
            // Uses the same rule: the id equals the position in the list.
            monsterFamily.Add(new Character.MonsterFamily(GetMonsterFamilyCount(), name, nestName, imageName));
        }

        /// <summary>
        /// ボスに魔法を設定（追加）する。
        /// 決められたノルマ分登録です。
        /// </summary>
        public void SetBossMagic()
        {
            // ボス部屋を探し、見つける
            for (int i = 3; i < 16 && i < floor.GetCount(); i += 4)
            {
                for (int j = 0; j < floor.GetRoomCount(i); j++)
                {
                    if (floor.GetRoom(i, j).IsBoss())
                    {
                        // m is the boss data returned by GetBossData, and mr is the boss returned
                        // by GetBoss. mr only receives magics when the boss room reports IsAppear
                        // at the time of this call.
                        Character.Monster m = floor.GetRoomBoss(i, j).GetBossData();
                        Character.Monster mr = floor.GetRoomBoss(i, j).GetBoss();
                        if (m.GetMagicCount() == 0) // ボスに魔法設定（追加）済とは限らない
                        {
                            switch (m.Id)
                            {
                                case 0: // 暗黒大魔王 魔法:魔法陣（黒）と魔法陣（赤）。
                                    // The index is chosen by floor: floors 3 and 7 take magic 15,
                                    // and floors 11 and 15 take 16. Every GetMagic index in this
                                    // method points into the magics list in the order AddMagic was
                                    // called. Reordering that list, or registering fewer than 17
                                    // magics, changes which magic is given or throws
                                    // ArgumentOutOfRangeException.
                                    m.AddMagic(GetMagic(i < 10 ? 15 : 16));
                                    if (floor.GetRoomBoss(i, j).IsAppear())
                                    {
                                        mr.AddMagic(GetMagic(i < 10 ? 15 : 16));
                                    }
                                    break;

                                case 2: // イヴァン 魔法:全部
                                    // The first index is 2 only on floor 3, and the last is 15
                                    // only on floor 15. The middle three switch between floors 3/7
                                    // and floors 11/15. Example: floor 7 gives indices 3, 6, 9, 12
                                    // and 16.
                                    m.AddMagic(GetMagic(i == 3 ? 2 : 3));
                                    m.AddMagic(GetMagic(i < 10 ? 6 : 7));
                                    m.AddMagic(GetMagic(i < 10 ? 9 : 10));
                                    m.AddMagic(GetMagic(i < 10 ? 12 : 13));
                                    m.AddMagic(GetMagic(i ==  15 ? 15 : 16));

                                    // 出現している場合、実際に設定します
                                    if (floor.GetRoomBoss(i, j).IsAppear())
                                    {
                                        mr.AddMagic(GetMagic(i == 3 ? 2 : 3));
                                        mr.AddMagic(GetMagic(i < 10 ? 6 : 7));
                                        mr.AddMagic(GetMagic(i < 10 ? 9 : 10));
                                        mr.AddMagic(GetMagic(i < 10 ? 12 : 13));
                                        mr.AddMagic(GetMagic(i == 15 ? 15 : 16));
                                    }
                                    break;

                                case 3: // ルーガルー 魔法:アイス、サンダー、ヒート
                                    m.AddMagic(GetMagic(2));
                                    // This is a three-way choice: floors 3 and 7 take the first
                                    // value, floor 11 the second, and floor 15 the third. Example:
                                    // floor 15 gives indices 2, 8, 11 and 14.
                                    m.AddMagic(GetMagic(i < 10 ? 6 : i == 11 ? 7 : 8));
                                    m.AddMagic(GetMagic(i < 10 ? 9 : i == 11 ? 10 : 11));
                                    m.AddMagic(GetMagic(i < 10 ? 12 : i == 11 ? 13 : 14));

                                    // 出現している場合、実際に設定します
                                    if (floor.GetRoomBoss(i, j).IsAppear())
                                    {
                                        mr.AddMagic(GetMagic(2));
                                        mr.AddMagic(GetMagic(i < 10 ? 6 : i == 11 ? 7 : 8));
                                        mr.AddMagic(GetMagic(i < 10 ? 9 : i == 11 ? 10 : 11));
                                        mr.AddMagic(GetMagic(i < 10 ? 12 : i == 11 ? 13 : 14));
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 保存されているセーブファイルの数を取得 します。
        /// </summary>
        /// <returns>セーブファイルの数</returns>
        public int GetSaveDataCount()
        {
            return this.saveList.Count;
        }

        /// <summary>
        /// 全てのセーブファイル情報を削除 します。
        /// </summary>
        public void RemoveSaveData()
        {
            // Replaces the list rather than clearing it. The list is never exposed, so the effect
            // is the same.
            this.saveList = new ArrayList();
        }

        /// <summary>
        /// プロジェクトセーブファイル情報 を追加します。
        /// </summary>
        /// <param name="num">作成した番号</param>
        /// <param name="gameTime">ゲーム内時間</param>
        /// <param name="mana">魔元</param>
        public void AddSaveData(int num, long gameTime, long mana, int floorCount)
        {
            // num and floorCount are cast to byte. Values above 255 wrap without an error.
            saveList.Add(new SaveData((byte)num, gameTime, mana, (byte)floorCount));
        }

        /// <summary>
        /// 指定した index に存在するセーブファイルの作成番号を取得 します。
        /// </summary>
        /// <param name="index">セーブ情報 の index</param>
        /// <returns>セーブファイルの作成番号</returns>
        public short GetSaveDataNumber(int index)
        {
            if (GetSaveDataCount() <= index)
            {
                return -1;
            }

            return GetSaveData(index).Number;
        }

        /// <summary>
        /// 指定した index に存在する セーブファイルの ゲーム内経過時間を文字列で取得 します。
        /// </summary>
        /// <param name="index">セーブ情報 の index</param>
        /// <returns>セーブファイルに保存されたゲーム内経過時間</returns>
        public string GetSaveDataGameTime(int index)
        {
            return GetGameTimeStr(GetSaveData(index).GameTime);
        }

        /// <summary>
        /// 指定した index に格納されているセーブファイルの魔元 を取得 します。
        /// </summary>
        /// <param name="index">セーブ情報 の index</param>
        /// <returns>セーブファイルの魔元</returns>
        public long GetSaveDataMana(int index)
        {
            return GetSaveData(index).Mana;
        }

        /// <summary>
        /// 指定した index に格納されているセーブファイルの到達カウント情報を
        /// 取得 します。
        /// </summary>
        /// <param name="index">セーブ情報 の index</param>
        /// <returns>セーブファイルの到達カウント</returns>
        public byte GetSaveDataFloorCount(int index)
        {
            return GetSaveData(index).FloorCount;
        }

        /// <summary>
        /// 指定した index に対応した SaveData を取得 します。
        /// </summary>
        /// <param name="index">セーブ情報 の index</param>
        /// <returns>対応した SaveData</returns>
        private SaveData GetSaveData(int index)
        {
            return (SaveData)saveList[index];
        }

        /// <summary>
        /// ゲーム内の経過時間を進めます。
        /// </summary>
        public void PastGameTime()
        {
            // Advances exactly one minute per call. gameSpeed is not applied here.
            this.gameTime++;
        }

        /// <summary>
        /// 525600 is 365 days of 1440 minutes each, and years are counted from 1. Example: 525599
        /// gives year 1 and 525600 gives year 2. The result is cast to short, so it only holds up
        /// to year 32767. This value is computed from gameTime and is separate from the stored Year
        /// property.
        /// </summary>
        public short GetYear(long gameTime)
        {
            return (short)((gameTime / 525600) + 1);
        }

        public short GetYear()
        {
            return GetYear(gameTime);
        }

        public byte GetMonth(long gameTime)
        {
            return GetDate(gameTime, true);
        }

        public byte GetMonth()
        {
            return GetMonth(gameTime);
        }

        public byte GetDay(long gametime)
        {
            return GetDate(gametime, false);
        }

        public byte GetDay()
        {
            return GetDay(gameTime);
        }

        /// <summary>
        /// Converts minutes into a month or a day of month on a fixed 365-day calendar with no leap
        /// years. The thresholds below are the cumulative day counts at the end of each month: 31,
        /// 59, 90, 120, 151, 181, 212, 243, 273, 304, 334. The day of the year runs from 1 to 365,
        /// and each "day % threshold" is only reached when day exceeds that threshold by less than
        /// the threshold itself. So the modulo acts as a subtraction. Example: day 60 is past 59,
        /// giving month 3 and 60 % 59 = 1, which is March 1. Day 365 gives month 12 and 365 % 334 =
        /// 31, which is December 31.
        /// </summary>
        private byte GetDate(long gameTime, bool isMonth)
        {
            // Strips the minutes of completed years, leaving a 0-based day of the current year.
            // For year 1 both branches give the same result, because (1 - 1) * 365 is 0. Example:
            // gameTime = 525600 + 40 * 1440 gives year 2, and 405 - 365 = 40. After the increment
            // that is day 41, which is February 10.
            short day = (short)(GetYear(gameTime) > 1 ? (gameTime / 1440) - ((GetYear(gameTime) - 1) * 365) : gameTime / 1440);

            day++;

            if (day > 334) return (byte)(isMonth ? 12 : day % 334);
            if (day > 304) return (byte)(isMonth ? 11 : day % 304);
            if (day > 273) return (byte)(isMonth ? 10 : day % 273);
            if (day > 243) return (byte)(isMonth ? 9 : day % 243);
            if (day > 212) return (byte)(isMonth ? 8 : day % 212);
            if (day > 181) return (byte)(isMonth ? 7 : day % 181);
            if (day > 151) return (byte)(isMonth ? 6 : day % 151);
            if (day > 120) return (byte)(isMonth ? 5 : day % 120);
            if (day > 90) return (byte)(isMonth ? 4 : day % 90);
            if (day > 59) return (byte)(isMonth ? 3 : day % 59);
            if (day > 31) return (byte)(isMonth ? 2 : day % 31);

            return (byte)(isMonth ? 1 : day);
        }

        public byte GetHour()
        {
            return GetHour(gameTime);
        }

        /// <summary>
        /// Hour of the day, from 0 to 23. Example: 1500 minutes / 60 = 25, and 25 % 24 = 1.
        /// </summary>
        public byte GetHour(long gameTime)
        {
            return (byte)((gameTime / 60) % 24);
        }

        /// <summary>
        /// Minute of the hour, from 0 to 59.
        /// </summary>
        public byte GetMinute(long gameTime)
        {
            return (byte)(gameTime % 60);
        }

        public byte GetMinute()
        {
            return GetMinute(gameTime);
        }

        public string GetGameTimeStr()
        {
            return GetGameTimeStr(gameTime);
        }

        /// <summary>
        /// Builds a "year 年 MM月 DD日 hh:mm" string, where month, day, hour and minute are
        /// zero-padded to two digits and the year is not padded. Example: gameTime 0 gives "1年 01月
        /// 01日 00:00". Example: 1500 gives "1年 01月 02日 01:00".
        /// </summary>
        public string GetGameTimeStr(long gameTime)
        {
            byte month = GetMonth(gameTime);
            byte day = GetDay(gameTime);
            byte hour = GetHour(gameTime);
            byte minute = GetMinute(gameTime);

            string m = (month < 10 ? "0" + month : "" + month);
            string d = (day < 10 ? "0" + day : "" + day);
            string h = (hour < 10 ? "0" + hour : "" + hour);
            string mi = (minute < 10 ? "0" + minute : "" + minute);

            return (GetYear(gameTime) + "年 " + m + "月 " + d + "日 " + h + ":" + mi);
        }

        /// <summary>
        /// 冒険者名情報 を格納するクラス です。
        /// </summary>
        public class VenturerName
        {
            private byte kind; // 名称種別
            private bool isUse; // 使用済みかどうか
            private string name; // 名称

            public byte Kind
            {
                get { return this.kind; }
            }

            public bool IsUse
            {
                get { return this.isUse; }
                set { this.isUse = value; }
            }

            public string Name
            {
                get { return this.name; }
            }

            public VenturerName(string name, byte kind)
            {
                this.name = name;
                this.kind = kind;
                this.isUse = false;
            }
        }

        /// <summary>
        /// セーブファイル情報 を格納するクラス です。
        /// </summary>
        public class SaveData
        {
            private byte number; // 作成した時の番号
            private long gameTime; // ゲーム内の経過時間
            private long mana; // 魔元
            private byte floorCount; // 到達カウント

            public byte Number
            {
                get { return this.number; }
            }

            public long GameTime
            {
                get { return this.gameTime; }
            }

            public long Mana
            {
                get { return this.mana; }
            }

            public byte FloorCount
            {
                get { return this.floorCount; }
            }

            public SaveData(byte number, long gameTime, long mana, byte floorCount)
            {
                this.number = number;
                this.gameTime = gameTime;
                this.mana = mana;
                this.floorCount = floorCount;
            }
        }

        /// <summary>
        /// イベント情報 を格納する クラス です。
        /// </summary>
        public class EventData
        {
            /// <summary>
            /// Message lines are kept in insertion order. GetMessage calls ToString on the stored
            /// item, so a null line added through AddMessage throws there.
            /// </summary>
            private ArrayList message; // イベント最終文（結果文）
            private byte kind; // イベント種類
            private bool isNext; // 次のイベントを連続して実行する
            private bool isExec; // イベントを実行したか
            /// <summary>
            /// イベント種類を取得 します。
            /// </summary>
            public byte Kind
            {
                get { return kind; }
            }

            /// <summary>
            /// 次のイベントを実行するか判定 します。
            /// </summary>
            public bool IsNext
            {
                get { return this.isNext; }
            }
            /// <summary>
            /// イベントを実行したかを取得 再設定します。
            /// </summary>
            public bool IsExec
            {
                get
                {
                    return isExec;
                }
                set
                {
                    this.isExec = value;
                }
            }

            /// <summary>
            /// コンストラクタ です。
            /// イベント クラス のインスタンスを初期化します。
            /// </summary>
            /// <param name="kind">イベント種類</param>
            /// <param name="isNext">次のイベントを実行するか</param>
            public EventData(byte kind, bool isNext)
            {
                this.isNext = isNext;
                this.kind = kind;
                this.isExec = false;

                message = new ArrayList();
            }

            /// <summary>
            /// イベントの情報を登録します。
            /// </summary>
            /// <param name="msg">イベント最終文（結果文）</param>
            public void AddMessage(string msg)
            {
                this.message.Add(msg);
            }

            /// <summary>
            /// イベント情報 がいくつ存在するか取得 します。
            /// </summary>
            /// <returns>カウント</returns>
            public int GetCount()
            {
                return message.Count;
            }

            /// <summary>
            /// 指定した index における イベント情報 を取得 します。
            /// </summary>
            /// <param name="index">index</param>
            /// <returns>イベント情報</returns>
            public string GetMessage(int index)
            {
                return message[index].ToString();
            }
        }
    }
}
