/*
 * Holds an id and a name set in the constructor; subclasses can change both protected fields.
 */
using System;

namespace GameCommon.Entity {
	public class EntityBase {
		protected int id;
		protected string name;

		public int Id {
			get { return id; }
		}

		public string Name {
			get { return name; }
		}

		public EntityBase(int id, string name) {
			this.id = id;
			this.name = name;
		}
	}
}
