/*
 * Keeps a list of 3D models, each with a kind and its own position, scale and rotation. Entries
 * are addressed by list index in insertion order, not by the id given to AddModel. Callers set
 * transforms through the Set methods and read them back when drawing.
 */
using System;
using System.Collections;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameCommonXna.Entity
{
	public class ModelControl
	{
		/// <summary>
		/// Elements are always ModelData; RemoveAll swaps in a new empty list.
		/// </summary>
		ArrayList list;

		public ModelControl()
		{
			list = new ArrayList();
		}

		public int GetCount()
		{
			return list.Count;
		}

		public void RemoveAll()
		{
			list = new ArrayList();
		}

		public void AddModel(int id, Model model, byte kind)
		{
			list.Add(new ModelData(id, model, kind));
		}

		private ModelData GetModelData(int index)
		{
			// An index outside the list throws from the ArrayList.
			return (ModelData)list[index];
		}

		public Model GetModel(int index)
		{
			return GetModelData(index).Model;
		}

		public byte GetKind(int index)
		{
			return GetModelData(index).Kind;
		}

		public Vector3 GetScale(int index)
		{
			return GetModelData(index).Scale;
		}

		public Vector3 GetPosition(int index)
		{
			return GetModelData(index).Position;
		}

		public Vector3 GetRotate(int index)
		{
			return GetModelData(index).Rotate;
		}

		public void SetPosition(int index, float x, float y, float z)
		{
			GetModelData(index).SetPosition(x, y, z);
		}

		public void SetScale(int index, float x, float y, float z)
		{
			GetModelData(index).SetScale(x, y, z);
		}

		public void SetRotate(int index, float x, float y, float z)
		{
			GetModelData(index).SetRotate(x, y, z);
		}

		/// <summary>
		/// Holds one model and its transform. Position and rotation start at zero and scale starts
		/// at one.
		/// </summary>
		private class ModelData
		{
			/// <summary>
			/// Stored, but never used for lookup.
			/// </summary>
			Int32 id;
			byte kind;
			Vector3 rotate;
			Vector3 position;
			Vector3 scale;
			Model model;

			public Int32 Id
			{
				get { return id; }
			}

			public byte Kind
			{
				get { return kind; }
			}

			/// <summary>
			/// Vector3 is a struct, so these getters return copies. Changing a returned vector
			/// leaves the stored transform as it was; use the Set methods to change it.
			/// </summary>
			public Vector3 Rotate
			{
				get { return rotate; }
			}

			public Vector3 Position
			{
				get { return position; }
			}

			public Vector3 Scale
			{
				get { return scale; }
			}

			public Model Model
			{
				get { return model; }
			}

			public ModelData(int id, Model model, byte kind)
			{
				this.id = id;
				this.kind = kind;
				this.model = model;
				this.position = Vector3.Zero;
				this.scale = Vector3.One;
				this.rotate = Vector3.Zero;
			}

			public void SetPosition(float x, float y, float z)
			{
				position.X = x;
				position.Y = y;
				position.Z = z;
			}

			public void SetScale(float x, float y, float z)
			{
				scale.X = x;
				scale.Y = y;
				scale.Z = z;
			}

			public void SetRotate(float x, float y, float z)
			{
				rotate.X = x;
				rotate.Y = y;
				rotate.Z = z;
			}
		}
	}
}
