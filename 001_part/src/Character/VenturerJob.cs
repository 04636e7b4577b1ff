/*
 * Holds one adventurer job: an image name plus five byte stats and five matching default stats.
 * All of them are fixed by the constructor and exposed read-only, with id and name kept by
 * EntityBase. GameEntity.AddVenturerJob passes the current list count as id, so a job's id equals
 * its index for GetVenturerJob.
 */
namespace MakeDungeon.Character
{
    using GameCommon.Entity;

    /// <summary>
    /// 冒険者職業情報を管理する クラス です。
    /// </summary>
    public class VenturerJob : EntityBase
    {
        private string imageName;
        private byte hp;
        private byte mp;
        private byte agi;
        private byte attack;
        private byte deffence;
        /// <summary>
        /// Default counterparts of the five stats above; each is written only in the constructor
        /// and has no setter.
        /// </summary>
        private byte defaultHp;
        private byte defaultMp;
        private byte defaultAgi;
        private byte defaultAttack;
        private byte defaultDeffence;

        public string ImageName
        {
            get { return imageName; }
        }

        public byte Hp
        {
            get { return hp; }
        }

        public byte Mp
        {
            get { return mp; }
        }

        public byte Agi
        {
            get { return agi; }
        }

        public byte Attack
        {
            get { return attack; }
        }

        public byte Deffence
        {
            get { return deffence; }
        }

        public byte DefaultHp
        {
            get { return defaultHp; }
        }

        public byte DefaultMp
        {
            get { return defaultMp; }
        }

        public byte DefaultAgi
        {
            get { return defaultAgi; }
        }

        public byte DefaultAttack
        {
            get { return defaultAttack; }
        }

        public byte DefaultDeffence
        {
            get { return defaultDeffence; }
        }

        /// <summary>
        /// Arguments are stored as given with no range check. Byte limits each stat to 0–255, and
        /// dHp to dDeffence fill the default fields in the same order as hp to deffence.
        /// </summary>
        public VenturerJob(int id, string name , string imageName, byte hp, byte mp, byte agi,
                           byte attack, byte deffence, byte dHp, byte dMp, byte dAgi, byte dAttack, byte dDeffence)
            : base(id, name)
        {
            this.imageName = imageName;
            this.hp = hp;
            this.mp = mp;
            this.agi = agi;
            this.attack = attack;
            this.deffence = deffence;
            this.defaultHp = dHp;
            this.defaultMp = dMp;
            this.defaultAgi = dAgi;
            this.defaultAttack = dAttack;
            this.defaultDeffence = dDeffence;
        }
    }
}
