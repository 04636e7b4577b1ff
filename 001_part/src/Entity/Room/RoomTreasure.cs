/*
 * Treasure room: a RoomBase whose kind is always the treasure kind, plus a rank that the placement
 * constructor copies from the template.
 */
namespace MakeDungeon.Entity.Room
{
    public class RoomTreasure : RoomBase
    {
        public const byte RARE1 = 1;				/// ランク1
        public const byte RARE2 = 2;				/// ランク2
        public const byte RARE3 = 3;				/// ランク3
        public const byte RARE4 = 4;				/// ランク4

        private byte rank;					/// ランク

        public byte Rank { get { return rank; } }

        public RoomTreasure(int id, string name, string imageName, byte width, byte depth, int breedCount, short cost, short mana, int rank)
            : base(id, name, imageName, RoomBase.KND_TREASURE, width, depth, breedCount, cost, mana)
        {
            Init(rank);
        }

        public RoomTreasure(RoomTreasure rb, byte x, byte y)
            : base(rb, x, y)
        {
            Init(rb.Rank);
        }
        /// <summary>
        /// The int is narrowed to a byte, so 257 is stored as 1.
        /// </summary>
        private void Init(int rank)
        {
            this.rank = (byte)rank;
        }

        /// <summary>
        /// Threshold is 60*24*4 = 5760; true from BreedTime 5760 upward.
        /// </summary>
        public bool IsOver3Day()
        {
            return (BreedTime >= 60*24*4);
        }
    }
}
