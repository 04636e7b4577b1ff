using System.Collections;

using MakeDungeon.Entity.Room;
using MakeDungeon.Character;
using MakeDungeon.Const;

namespace MakeDungeon.Entity
{
    /// <summary>
    /// フロアクラスです。
    /// </summary>
    public class Floor
    {
        /// <summary>
        /// フロアデータのリストです。
        /// </summary>
        private ArrayList list;

        /// <summary>
        /// 現在のフロアのインデックスです。
        /// </summary>
        private int index;

        /// <summary>
        /// ダンジョンの入り口のX座標です。
        /// </summary>
        private byte startX;

        /// <summary>
        /// ダンジョンの入り口のY座標です。
        /// </summary>
        private byte startY;

        /// <summary>
        /// Floorクラスのインスタンスを生成します。
        /// </summary>
        public Floor()
        {
            // Floors are stored in order. index is the 0-based current floor, and GetFloorNumber
            // reports it 1-based.
            list = new ArrayList();
        }

        /// <summary>
        /// フロアを追加します。
        /// </summary>
        /// <param name="x">フロアのX軸の大きさ。</param>
        /// <param name="y">フロアのY軸の大きさ。</param>
        /// <param name="stairX">上り階段のX座標。</param>
        /// <param name="stairY">上り階段のY座標。</param>
        /// <param name="costMax">時間制限(cs)。</param>
        public void AddFloor(byte x, byte y, byte stairX, byte stairY, short costMax)
        {
            // The first floor's stair position becomes the dungeon entrance that ApproachVenturer
            // uses.
            if (GetCount() == 0)
            {
                startX = stairX;
                startY = stairY;
            }
            list.Add(new FloorData(x, y, stairX, stairY, costMax));
        }

        /// <summary>
        /// 現在のフロアから部屋を削除します。
        /// </summary>
        /// <param name="r">部屋のインデックス。</param>
        public void RemoveRoom(int r)
        {
            RemoveRoom(index, r);
        }

        /// <summary>
        /// フロアから部屋を削除します。
        /// </summary>
        /// <param name="f">フロアのインデックス。</param>
        /// <param name="r">部屋のインデックス。</param>
        public void RemoveRoom(int f, int r)
        {
            GetFloorData(f).RemoveRoom(r);
        }

        /// <summary>
        /// 経過時刻を返します。
        /// </summary>
        /// <returns>現在の経過時刻。</returns>
        public int GetCost()
        {
            return GetCost(index);
        }

        /// <summary>
        /// フロアの経過時刻を返します。
        /// </summary>
        /// <param name="f">フロアのインデックス。</param>
        /// <returns>フロアの時刻。</returns>
        public int GetCost(int f)
        {
            // Elapsed time is the sum of the room costs on the floor, compared against CostMax.
            // Rooms costing 10 and 25 give 35, and a floor with no rooms gives 0.
            int cost = 0;
            for(int n=0;n<GetRoomCount(f);++n)
            {
                cost += GetRoom(f, n).Cost;
            }
            return cost;
        }

        /// <summary>
        /// 現在のフロアの制限時間を返します。
        /// </summary>
        /// <returns>現在のフロアの制限時間(cs)。</returns>
        public int GetCostMax()
        {
            return GetCostMax(index);
        }

        /// <summary>
        /// 現在のフロアの制限時間を返します。
        /// </summary>
        /// <param name="f">フロアのインデックス。</param>
        /// <returns>現在のフロアの制限時間(cs)。</returns>
        public int GetCostMax(int f)
        {
            return GetFloorData(f).CostMax;
        }

        /// <summary>
        /// フロアの数を返します。
        /// </summary>
        /// <returns>フロアの数。</returns>
        public int GetCount()
        {
            return list.Count;
        }

        /// <summary>
        /// 現在のフロアの階数を返します。
        /// </summary>
        /// <returns>現在のフロアの階数。</returns>
        public int GetFloorNumber()
        {
            return index + 1;
        }

        /// <summary>
        /// フロアのインデックスを一つ増やしします。
        /// </summary>
        public void Up()
        {
            // The index is clamped at the last floor. With no floors, GetCount() - 1 is -1, so
            // index stays 0.
            if (index < GetCount() - 1)
            {
                ++index;
            }
        }

        /// <summary>
        /// フロアのインデックスを一つ減らしします。
        /// </summary>
        public void Down()
        {
            if (index > 0)
            {
                --index;
            }
        }

        /// <summary>
        /// フロアのインデックスを五つ増やしします。
        /// </summary>
        public void Up5()
        {
            // Each step clamps, so from index 8 of 10 floors this stops at 9 rather than failing.
            for (int n = 0; n < 5; ++n)
            {
                Up();
            }
        }

        /// <summary>
        /// フロアのインデックスを五つ減らしします。
        /// </summary>
        public void Down5()
        {
            for (int n = 0; n < 5; ++n)
            {
                Down();
            }
        }

        /// <summary>
        /// フロアのインデックスを最初に戻します。
        /// </summary>
        public void Reset()
        {
            index = 0;
        }

        /// <summary>
        /// フロアのインデックスを最後に移動します。
        /// </summary>
        public void LastFloor()
        {
            // With no floors this sets index to -1, and every later current-floor access throws.
            index = GetCount() - 1;
        }

        /// <summary>
        /// フロアのセルデータを返します。
        /// </summary>
        /// <param name="x">X座標。</param>
        /// <param name="y">Y座標。</param>
        /// <param name="index">フロアのインデックス。</param>
        /// <returns>フロアのセルデータ。</returns>
        public byte GetFloorPart(int x, int y, int index)
        {
            // Only negative coordinates become WALL. Coordinates past MaxX or MaxY still throw
            // IndexOutOfRangeException.
            if (x < 0 || y < 0)
            {
                return FloorData.WALL;
            }
            return GetFloorData(index).GetPart(x, y);
        }

        /// <summary>
        /// 現在のフロアのセルデータを返します。
        /// </summary>
        /// <param name="x">X座標。</param>
        /// <param name="y">Y座標。</param>
        /// <returns>現在のフロアのセルデータ。</returns>
        public byte GetFloorPart(int x, int y)
        {
            // There is no negative check here, unlike the overload that takes a floor index.
            return GetFloorData().GetPart(x, y);
        }

        /// <summary>
        /// 現在のフロアのX軸の大きさを返します。
        /// </summary>
        /// <returns>現在のフロアのX軸の大きさ。</returns>
        public int GetFloorMaxX()
        {
            return GetFloorMaxX(index);
        }

        /// <summary>
        /// フロアのX軸の大きさを返します。
        /// </summary>
        /// <param name="index">フロアのインデックス。</param>
        /// <returns>現在のフロアのX軸の大きさ。</returns>
        public int GetFloorMaxX(int index)
        {
            return GetFloorData(index).MaxX;
        }

        /// <summary>
        /// 現在のフロアのY軸の大きさを返します。
        /// </summary>
        /// <returns>現在のフロアのY軸の大きさ。</returns>
        public int GetFloorMaxY()
        {
            return GetFloorMaxY(index);
        }

        /// <summary>
        /// フロアのY軸の大きさを返します。
        /// </summary>
        /// <param name="index">フロアのインデックス。</param>
        /// <returns>フロアのY軸の大きさ。</returns>
        public int GetFloorMaxY(int index)
        {
            return GetFloorData(index).MaxY;
        }

        /// <summary>
        /// フロアのセルを変更します。
        /// </summary>
        /// <param name="x">X座標。</param>
        /// <param name="y">Y座標。</param>
        /// <param name="p">変更するセルデータ。</param>
        /// <param name="index">フロアのインデックス。</param>
        public void SetFloorPart(int x, int y, byte p, int index)
        {
            GetFloorData(index).SetPart(x, y, p);
        }

        /// <summary>
        /// 現在のフロアのセルを変更します。
        /// </summary>
        /// <param name="x">X座標。</param>
        /// <param name="y">Y座標。</param>
        /// <param name="p">変更するセルデータ。</param>
        public void SetFloorPart(int x, int y, byte p)
        {
            GetFloorData().SetPart(x, y, p);
        }

        /// <summary>
        /// 現在のフロアデータを返します。
        /// </summary>
        /// <returns>現在のフロアデータ。</returns>
        private FloorData GetFloorData()
        {
            return GetFloorData(index);
        }

        /// <summary>
        /// フロアデータを返します。
        /// </summary>
        /// <param name="index">フロアのインデックス。</param>
        /// <returns>フロアデータ。</returns>
        private FloorData GetFloorData(int index)
        {
            return (FloorData)list[index];
        }

        /// <summary>
        /// 現在のフロアにモンスターの巣を追加します。
        /// </summary>
        /// <param name="rn">モンスターの巣。</param>
        /// <param name="x">X座標。</param>
        /// <param name="y">Y座標。</param>
        public void AddRoomNest(RoomNest rn, byte x, byte y)
        {
            // Nests receive the 1-based floor number, while the other room kinds are given no
            // floor.
            GetFloorData().AddRoomNest(rn, index + 1, x, y);
        }

        /// <summary>
        /// 現在のフロアにトラップを追加します。
        /// </summary>
        /// <param name="rt">トラップルーム。</param>
        /// <param name="x">X座標。</param>
        /// <param name="y">Y座標。</param>
        public void AddRoomTrap(RoomTrap rt, byte x, byte y)
        {
            GetFloorData().AddRoomTrap(rt, x, y);
        }

        /// <summary>
        /// 現在のフロアにボスを追加します。
        /// </summary>
        /// <param name="rb">ボス。</param>
        /// <param name="x">X座標。</param>
        /// <param name="y">Y座標。</param>
        /// <param name="cost">出現時刻。</param>
        public void AddRoomBoss(RoomBoss rb, byte x, byte y, short cost)
        {
            short hp = 0, agi = 0, atk = 0, def = 0;
            short mhp = 0, mag = 0, matk = 0, mdef = 0;
            long exp = 0;

            // Base values exist only for floors 4, 8, 12, 16 and 20. On any other floor all four
            // stats and exp stay 0.
            switch (GetFloorNumber())
            {
                case 4:
                    mhp = 75; //体力
                    mag = 25; //素早さ
                    matk = 25; //攻撃
                    mdef = 25; //守備
                    exp =100;
                    break;
                case 8:
                    mhp = 150;
                    mag = 50;
                    matk = 50;
                    mdef = 50;
                    exp = 200;
                    break;
                case 12:
                    mhp = 250;
                    mag = 75;
                    matk = 75;
                    mdef = 75;
                    exp = 300;
                    break;
                case 16:
                    mhp = 350;
                    mag = 100;
                    matk = 100;
                    mdef = 100;
                    exp = 500;
                    break;
                case 20:
                    mhp = 500;
                    mag = 150;
                    matk = 150;
                    mdef = 150;
                    exp = 1000;
                    break;
            }
            // Boss data is a percentage of the floor base, truncated by integer division: on floor
            // 8, a boss Hp of 120 gives 150 * 120 / 100 = 180. The product is computed at least as
            // int, and the cast to short wraps anything above 32767.
            hp = (short)(mhp * rb.GetBossData().Hp / 100);
            agi = (short)(mag * rb.GetBossData().Agi / 100);
            atk = (short)(matk * rb.GetBossData().Attack / 100);
            def = (short)(mdef * rb.GetBossData().Deffence / 100);

            // exp is passed as the floor value and is not scaled by the boss data.
            GetFloorData().AddRoomBoss(rb, hp, agi, atk, def, exp, x, y, cost);
        }

        /// <summary>
        /// 現在のフロアに宝箱を追加します。
        /// </summary>
        /// <param name="tr">宝箱。</param>
        /// <param name="x">X座標。</param>
        /// <param name="y">Y座標。</param>
        public void AddRoomTreasure(RoomTreasure tr, byte x, byte y)
        {
            GetFloorData().AddRoomTreasure(tr, x, y);
        }

        /// <summary>
        /// 現在のフロアの部屋を返します。
        /// </summary>
        /// <param name="index">部屋のインデックス。</param>
        /// <returns></returns>
        public RoomBase GetRoom(int index)
        {
            // The parameter hides the field, so this.index is the current floor and index is the
            // room.
            return GetRoom(this.index, index);
        }

        /// <summary>
        /// 部屋を返します。
        /// </summary>
        /// <param name="index0">フロアのインデックス。</param>
        /// <param name="index1">部屋のインデックス。</param>
        /// <returns></returns>
        public RoomBase GetRoom(int index0, int index1)
        {
            return GetFloorData(index0).GetRoom(index1);
        }

        /// <summary>
        /// 現在のフロアのモンスターの巣を返します。
        /// </summary>
        /// <param name="index">モンスターの巣のインデックス。</param>
        /// <returns></returns>
        public RoomNest GetRoomNest(int index)
        {
            return GetRoomNest(this.index, index);
        }

        /// <summary>
        /// モンスターの巣を返します。
        /// </summary>
        /// <param name="index0">フロアのインデックス。</param>
        /// <param name="index1">モンスターの巣のインデックス。</param>
        /// <returns></returns>
        public RoomNest GetRoomNest(int index0, int index1)
        {
            // This throws InvalidCastException if the room at that index is another kind. The same
            // holds for the boss, trap and treasure getters.
            return (RoomNest)GetRoom(index0, index1);
        }

        /// <summary>
        /// 現在のフロアのボスを返します。
        /// </summary>
        /// <param name="index">ボスのインデックス。</param>
        /// <returns></returns>
        public RoomBoss GetRoomBoss(int index)
        {
            return GetRoomBoss(this.index, index);
        }

        /// <summary>
        /// ボスを返します。
        /// </summary>
        /// <param name="index0">フロアのインデックス。</param>
        /// <param name="index1">ボスのインデックス。</param>
        /// <returns></returns>
        public RoomBoss GetRoomBoss(int index0, int index1)
        {
            return (RoomBoss)GetRoom(index0, index1);
        }

        /// <summary>
        /// 現在のフロアのトラップを返します。
        /// </summary>
        /// <param name="index">トラップのインデックス。</param>
        /// <returns></returns>
        public RoomTrap GetRoomTrap(int index)
        {
            return GetRoomTrap(this.index, index);
        }

        /// <summary>
        /// トラップを返します。
        /// </summary>
        /// <param name="index0">フロアのインデックス。</param>
        /// <param name="index1">トラップのインデックス。</param>
        /// <returns></returns>
        public RoomTrap GetRoomTrap(int index0, int index1)
        {
            return (RoomTrap)GetRoom(index0, index1);
        }

        /// <summary>
        /// 現在のフロアの宝箱を返します。
        /// </summary>
        /// <param name="index">宝箱のインデックス。</param>
        /// <returns></returns>
        public RoomTreasure GetRoomTreasure(int index)
        {
            return GetRoomTreasure(this.index, index);
        }

        /// <summary>
        /// 宝箱を返します。
        /// </summary>
        /// <param name="index0">フロアのインデックス。</param>
        /// <param name="index1">宝箱のインデックス。</param>
        /// <returns></returns>
        public RoomTreasure GetRoomTreasure(int index0, int index1)
        {
            return (RoomTreasure)GetRoom(index0, index1);
        }

        /// <summary>
        /// 現在のフロアの部屋数を返します。
        /// </summary>
        /// <returns></returns>
        public int GetRoomCount()
        {
            return GetRoomCount(index);
        }

        /// <summary>
        /// フロアの部屋数を返します。
        /// </summary>
        /// <param name="index">フロアのインデックス。</param>
        /// <returns></returns>
        public int GetRoomCount(int index)
        {
            return GetFloorData(index).GetRoomCount();
        }

        /// <summary>
        /// 現在のフロアの冒険者数を返します。
        /// </summary>
        /// <returns></returns>
        public int GetVenturerCount()
        {
            return GetVenturerCount(index);
        }

        /// <summary>
        /// フロアの冒険者数を返します。
        /// </summary>
        /// <param name="index">フロアのインデックス。</param>
        /// <returns></returns>
        public int GetVenturerCount(int index)
        {
            return GetFloorData(index).GetVenturerCount();
        }

        /// <summary>
        /// 現在のフロアの冒険者を取得します。
        /// </summary>
        /// <param name="index">冒険者のインデックス。</param>
        /// <returns></returns>
        public Venturer GetVenturer(int index)
        {
            return GetVenturer(this.index, index);
        }

        /// <summary>
        /// フロアの冒険者を取得します。
        /// </summary>
        /// <param name="index0">フロアのインデックス。</param>
        /// <param name="index1">冒険者のインデックス。</param>
        /// <returns></returns>
        public Venturer GetVenturer(int index0, int index1)
        {
            return GetFloorData(index0).GetVenturer(index1);
        }

        /// <summary>
        /// 最下階に冒険者を送ります。
        /// </summary>
        /// <param name="bc">冒険者。</param>
        public void ApproachVenturer(Venturer bc)
        {
            // The venturer is placed on floor 0 at the entrance stair. It is not removed from any
            // other floor list here.
            bc.Status = MainConst.STS_NORMAL;
            bc.X = startX;
            bc.Y = startY;
            bc.Floor = 0;

            GetFloorData(0).AddVenturer(bc);
            // Only a venturer without turning points gets a start point, so a returning venturer
            // keeps its recorded route.
            if (bc.GetTurningPointCount() == 0)
            {
                bc.AddStartPoint();
            }
        }

        /// <summary>
        /// 冒険者をフロアに送ります。
        /// </summary>
        /// <param name="bc">冒険者。</param>
        /// <param name="index">フロアのインデックス。</param>
        public void AddVenturer(Venturer bc, int index)
        {
            GetFloorData(index).AddVenturer(bc);
        }

        /// <summary>
        /// 冒険者を一つ下の階に送ります。
        /// </summary>
        /// <param name="bc">冒険者。</param>
        public void ApproachNextFloor(Venturer bc)
        {
            // Removal must use the floor being left, so it happens before Floor is increased.
            GetFloorData(bc.Floor).RemoveVenturer(bc);
            // Turning points on the floor being left are decided before the move.
            for (int n = 0; n < bc.GetTurningPointCount(); n++)
            {
                if (bc.GetTPFloor(n) == bc.Floor)
                {
                    bc.DecisionPoint(n); //選んであるルートを改定
                }
            }
            bc.Floor++;
            // ArrivalFloor keeps the deepest floor index reached.
            if (bc.Floor > bc.ArrivalFloor)
            {
                bc.ArrivalFloor = bc.Floor;
            }
            if (bc.Floor == bc.AppropriateFloor)
            {
                bc.IsGoAppropriateFloor = true;
            }
            // A start point is added only when none exists on the new floor at the same X and Y,
            // so repeated arrivals add no duplicates. The move does not change X or Y.
            bool isExist = false;
            for (int n = 0; n < bc.GetTurningPointCount(); n++)
            {
                if (bc.GetTPFloor(n) == bc.Floor &&
                    bc.GetTPX(n) == bc.X && bc.GetTPY(n) == bc.Y)
                {
                    isExist = true;
                }
            }
            if (isExist == false)
            {
                bc.AddStartPoint();
            }
            // This throws if bc was on the last floor, because no FloorData exists at the new
            // index.
            GetFloorData(bc.Floor).AddVenturer(bc);
        }

        /// <summary>
        /// 冒険者を倒します。
        /// </summary>
        /// <param name="bc"></param>
        /// <param name="f"></param>
        public void RemoveVenturer(Venturer bc, int f)
        {
            GetFloorData(f).RemoveVenturer(bc);
        }

        /// <summary>
        /// フロアデータクラスです。
        /// </summary>
        public class FloorData
        {
            /// <summary>
            /// 部屋のセルデータ。
            /// </summary>
            public const byte ROOM = 1;

            /// <summary>
            /// 階段のセルデータ。
            /// </summary>
            public const byte STAIRS = 6;

            /// <summary>
            /// 壁のセルデータ。
            /// </summary>
            public const byte WALL = 9;

            /// <summary>
            /// フロアの制限時刻。
            /// </summary>
            public short CostMax
            {
                get { return costMax; }
            }
            /// <summary>
            /// X軸の大きさ。
            /// </summary>
            public byte MaxX
            {
                get { return maxX; }
            }
            /// <summary>
            /// Y軸の大きさ。
            /// </summary>
            public byte MaxY
            {
                get { return maxY; }
            }

            /// <summary>
            /// 部屋のリスト。
            /// </summary>
            private ArrayList rooms;
            /// <summary>
            /// 冒険者のリスト。
            /// </summary>
            private ArrayList venturer;

            /// <summary>
            /// ダンジョンのセルデータ。
            /// </summary>
            private byte[][] parts;

            /// <summary>
            /// フロアの制限時刻。
            /// </summary>
            private short costMax;

            /// <summary>
            /// X軸の大きさ。
            /// </summary>
            private byte maxX;

            /// <summary>
            /// Y軸の大きさ。
            /// </summary>
            private byte maxY;

            /// <summary>
            /// FloorDataクラスのインスタンスを生成します。
            /// </summary>
            /// <param name="w">X軸の大きさ。</param>
            /// <param name="h">Y軸の大きさ。</param>
            /// <param name="startX">X座標始まり位置。</param>
            /// <param name="startY">Y座標始まり位置。</param>
            /// <param name="costMax">フロアの制限時刻。</param>
            public FloorData(byte w, byte h, byte startX, byte startY, short costMax)
            {
                this.costMax = costMax;

                maxX = w;
                maxY = h;
                // parts is indexed [y][x], as h rows of w cells.
                parts = new byte[h][];
                for (int n = 0; n < h; n++)
                {
                    parts[n] = new byte[w];
                    for (int m = 0; m < parts[n].Length; m++)
                    {
                        // The stair cell is surrounded by a 3 by 3 block of ROOM, and everything
                        // else is WALL. The block is clipped at the edges: with a stair at (0, 0),
                        // only (1, 0), (0, 1) and (1, 1) become ROOM. startX - 1 is int
                        // arithmetic, so 0 gives -1 rather than wrapping.
                        if (m == startX && n == startY)
                        {
                            parts[n][m] = STAIRS;
                        }
                        else if (m >= startX - 1 && m <= startX + 1 &&
                            n >= startY - 1 && n <= startY + 1)
                        {
                            parts[n][m] = ROOM;
                        }
                        else
                        {
                            parts[n][m] = WALL;
                        }
                    }
                }

                rooms = new ArrayList();
                venturer = new ArrayList();
            }

            /// <summary>
            /// セルデータを取得します。
            /// </summary>
            /// <param name="x">X座標。</param>
            /// <param name="y">Y座標。</param>
            /// <returns>セルデータ。</returns>
            public byte GetPart(int x, int y)
            {
                return parts[y][x];
            }

            /// <summary>
            /// セルデータを変更します。
            /// </summary>
            /// <param name="x">X座標。</param>
            /// <param name="y">Y座標。</param>
            /// <param name="p">変更するセルデータ。</param>
            public void SetPart(int x, int y, byte p)
            {
                parts[y][x] = p;
            }

            /// <summary>
            /// 部屋のリストから部屋を削除します。
            /// </summary>
            /// <param name="r">部屋のインデックス。</param>
            public void RemoveRoom(int r)
            {
                // Later rooms shift down one index.
                rooms.RemoveAt(r);
            }

            /// <summary>
            /// モンスターの巣をフロアに追加します。
            /// </summary>
            /// <param name="rn">モンスターの巣。</param>
            /// <param name="floor">フロア数。</param>
            /// <param name="x">X座標。</param>
            /// <param name="y">Y座標。</param>
            public void AddRoomNest(RoomNest rn, int floor, byte x, byte y)
            {
                // A new RoomNest is built from rn, so the list never holds rn itself. Traps,
                // treasure and bosses follow the same pattern.
                rooms.Add(new RoomNest(rn, floor, x, y));
            }

            /// <summary>
            /// トラップをフロアに追加します。
            /// </summary>
            /// <param name="rt">トラップ。</param>
            /// <param name="x">X座標。</param>
            /// <param name="y">Y座標。</param>
            public void AddRoomTrap(RoomTrap rt, byte x, byte y)
            {
                rooms.Add(new RoomTrap(rt, x, y));
            }

            /// <summary>
            /// 宝箱をフロアに追加します。
            /// </summary>
            /// <param name="rt">宝箱。</param>
            /// <param name="x">X座標。</param>
            /// <param name="y">Y座標。</param>
            public void AddRoomTreasure(RoomTreasure rt, byte x, byte y)
            {
                rooms.Add(new RoomTreasure(rt, x, y));
            }

            /// <summary>
            /// ボスをフロアに追加します。
            /// </summary>
            /// <param name="rb">ボス。</param>
            /// <param name="hp">HP。</param>
            /// <param name="agi">素早さ。</param>
            /// <param name="atk">攻撃。</param>
            /// <param name="def">守備。</param>
            /// <param name="exp">獲得経験値。</param>
            /// <param name="x">X座標。</param>
            /// <param name="y">Y座標。</param>
            /// <param name="cost">出現時刻。</param>
            public void AddRoomBoss(RoomBoss rb, short hp,short agi,short atk,short def,long exp,byte x, byte y, short cost)
            {
                rooms.Add(new RoomBoss(rb, hp, agi, atk, def, exp, x, y, cost));
            }

            /// <summary>
            /// 指定したフロアのモンスターの巣を取得します。
            /// </summary>
            /// <param name="index">要素番号。</param>
            /// <returns>モンスターの巣。</returns>
            public RoomNest GetRoomNest(int index)
            {
                return (RoomNest)GetRoom(index);
            }

            /// <summary>
            /// 指定したフロアの部屋を取得します。
            /// </summary>
            /// <param name="index">要素番号。</param>
            /// <returns>部屋。</returns>
            public RoomBase GetRoom(int index)
            {
                return (RoomBase)rooms[index];
            }

            /// <summary>
            /// フロアの部屋数を返します。
            /// </summary>
            /// <returns></returns>
            public int GetRoomCount()
            {
                return rooms.Count;
            }

            /// <summary>
            /// 冒険者をフロアに送ります。
            /// </summary>
            /// <param name="bc">冒険者。</param>
            public void AddVenturer(Venturer bc)
            {
                venturer.Add(bc);
            }

            /// <summary>
            /// フロアの冒険者を取得します。
            /// </summary>
            /// <param name="index"></param>
            /// <returns></returns>
            public Venturer GetVenturer(int index)
            {
                return (Venturer)venturer[index];
            }

            /// <summary>
            /// 現在のフロアの冒険者数を返します。
            /// </summary>
            /// <returns></returns>
            public int GetVenturerCount()
            {
                return venturer.Count;
            }

            /// <summary>
            /// フロアから冒険者を削除します。
            /// </summary>
            /// <param name="bc">冒険者。</param>
            public void RemoveVenturer(Venturer bc)
            {
                // Only the first matching entry is removed, and nothing happens if bc is not on
                // this floor.
                venturer.Remove(bc);
            }

            /// <summary>
            /// フロアから冒険者を削除します。
            /// </summary>
            /// <param name="index">冒険者のインデックス。</param>
            public void RemoveVenturer(int index)
            {
                venturer.RemoveAt(index);
            }
        }
    }
}
