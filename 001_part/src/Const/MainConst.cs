/*
 * Shared byte codes grouped by comment: action kinds, map blocks, traps, facing directions,
 * statuses, adventurer personality types and game speeds. Values repeat across groups, so 1 is
 * ACTION_ARM, B_CORRIDOR, TRAP_POIZON, D_EAST, STS_POISON, CK_NORMAL and MS_RIGHT at once, and a
 * code only has meaning next to the group it was taken from.
 */
namespace MakeDungeon.Const
{
    public class MainConst
    {
        public const byte ACTION_ARM = 1;

        public const byte ACTION_ARMER = 2;

        public const byte ACTION_HP = 3;

        public const byte ACTION_FATIGUE = 4;

        public const byte ACTION_RETURN = 5;

        public const byte ACTION_LAST_FLOOR = 6;

        public const byte ACTION_POIZON = 7;

        public const byte ACTION_PLYZE = 8;

        public const byte ACTION_SLEEP = 9;

        public const byte ACTION_STONE = 10;

        public const byte ACTION_ALL = 11;

        /// <summary>
        /// This block begins at 20, leaving 12 to 19 unassigned after ACTION_ALL.
        /// </summary>
        public const byte ACTION_FIRE = 20;

        public const byte ACTION_COLD = 21;

        public const byte ACTION_THUNDER = 22;
        public const byte ACTION_DEATH = 23;

        // 部屋に配置するブロックの種類
        public const byte B_CORRIDOR = 1; // 通路
        public const byte B_STAIR_UP = 6; // 階段（上）
        public const byte B_STAIR_DOWN = 7; // 階段（下）
        public const byte B_DOOR = 8; // ドア
        public const byte B_WALL = 9; // 壁
        /// <summary>
        /// The four edge codes run north, east, south, west, the same order as D_NORTH to D_WEST,
        /// each being 21 plus the matching direction value.
        /// </summary>
        public const byte B_AUTO_NORTH = 21; // 【出力用】オートグラデーション 上部
        public const byte B_AUTO_EAST = 22; // 【出力用】オートグラデーション 右部
        public const byte B_AUTO_SOUTH = 23; // 【出力用】オートグラデーション 下部
        public const byte B_AUTO_WEST = 24; // 【出力用】オートグラデーション 左部

        // 罠の種類
        public const byte TRAP_POIZON = 1; // 毒
        public const byte TRAP_PLYZE = 2; // 麻痺
        public const byte TRAP_STONE = 3; // 石
        public const byte TRAP_SLEEP = 4; // 眠り
        public const byte TRAP_PIT = 5; // 落とし穴
        public const byte TRAP_DAMAGE = 9; // ダメージ

        // 行動方向の種類
        public const byte D_NORTH = 0;
        public const byte D_EAST = 1;
        public const byte D_SOUTH = 2;
        public const byte D_WEST = 3;
        public const byte D_DEFAULT = 9;

        // 状態の種類
        public const byte STS_NORMAL = 0; // 正常
        public const byte STS_POISON = 1; // 毒
        public const byte STS_PLYZE = 2; // 麻痺
        public const byte STS_STONE = 3; // 石
        public const byte STS_SLEEP = 4; // 睡眠
        public const byte STS_REST = 98; // 休憩
        public const byte STS_WAIT = 99; // 待機

        // 冒険者の性格型の種類
        public const byte CK_NORMAL = 1; // ノーマル型
        public const byte CK_FOOL = 2; // 快楽主義型
        public const byte CK_COOL = 3; // 負けず嫌い型
        public const byte CK_CAREFUL = 4; // 慎重型	
        public const byte CK_SISSY = 5; // 臆病型
        public const byte CK_COMPLETE = 6; // 完全主義型
        /// <summary>
        /// 98 and 99 sit apart from the 1–6 adventurer types.
        /// </summary>
        public const byte CK_BOSS = 98; // ボス型
        public const byte CK_MONSTER = 99; // モンスター型

        // ゲームスピード
        public const byte MS_RIGHT = 1; // おそい
        public const byte MS_LEFT = 2; // はやい
        public const byte MS_MIDDLE_R = 3; // やや おそい
        public const byte MS_MIDDLE_L = 4; // やや はやい
        public const byte MS_RANDOM = 5; // ランダムで
        public const byte MS_RANDOMEST = 6; // デタラメなスピードで
    }
}
