using System;
using System.IO;
using Common;
using ProjectMage.map.sequence;

namespace SalmonMaps.map.sequence
{
	/// <summary>
	/// A named movement of map segments (a door opening, a ladder dropping): each layer lists the
	/// segments it moves and the pose they end in. Once activated the segments travel from the
	/// pose they had when the map was read to that end pose over duration seconds, eased at both
	/// ends when the script says taper.
	/// </summary>
	public class Sequence
	{
		public string name;
		public float duration;
		public bool taper;
		public bool darken;
		public int sequenceType;

		public SequenceLayer[] layer;
		private SequenceLayer[] startLayer;

		private float frame;
		private bool active;
		private bool on;

		/// <summary>
		/// Layout: name, a script line count and the lines (SequenceScriptLine keywords), then a
		/// count of SequenceLayers, one per map layer from layer 0.
		/// </summary>
		public void Read(BinaryReader reader)
		{
			name = reader.ReadString();
			int lines = reader.ReadInt32();
			SequenceScript script = new SequenceScript(lines, this);
			for (int i = 0; i < lines; i++)
			{
				script.AddLine(i, reader.ReadString());
			}
			script.ReadScript();

			layer = new SequenceLayer[reader.ReadInt32()];
			for (int i = 0; i < layer.Length; i++)
			{
				layer[i] = new SequenceLayer();
				layer[i].Read(reader);
			}
		}

		/// <summary>
		/// A sequence that has already run to its end pose does not start again.
		/// </summary>
		public void Activate()
		{
			if (!on)
			{
				active = true;
				frame = 0;
			}
		}

		public void Reset()
		{
			active = false;
			on = false;
			frame = 0;
		}

		/// <summary>
		/// Puts the segments straight into their end pose, for switches already thrown.
		/// </summary>
		public void SetToOn(Map map)
		{
			active = false;
			on = true;
			Apply(map, 1f);
		}

		public void Update(Map map, float frameTime)
		{
			if (!active)
			{
				return;
			}
			frame += frameTime;
			float prog = 1f;
			if (duration > 0)
			{
				prog = frame / duration;
			}
			if (prog >= 1f)
			{
				prog = 1f;
				active = false;
				on = true;
			}
			if (taper)
			{
				prog = 0.5f - (float)Math.Cos(prog * Math.PI) * 0.5f;
			}
			Apply(map, prog);
		}

		private void Apply(Map map, float prog)
		{
			if (startLayer == null)
			{
				startLayer = new SequenceLayer[layer.Length];
				for (int l = 0; l < layer.Length; l++)
				{
					startLayer[l] = new SequenceLayer();
					startLayer[l].seg = new SequenceSeg[layer[l].seg.Length];
					for (int i = 0; i < layer[l].seg.Length; i++)
					{
						startLayer[l].seg[i] = new SequenceSeg(map.layer[l].seg[layer[l].seg[i].ID], layer[l].seg[i].ID);
					}
				}
			}

			for (int l = 0; l < layer.Length; l++)
			{
				for (int i = 0; i < layer[l].seg.Length; i++)
				{
					SequenceSeg start = startLayer[l].seg[i];
					SequenceSeg end = layer[l].seg[i];
					Seg seg = map.layer[l].seg[end.ID];
					seg.loc = start.loc + (end.loc - start.loc) * prog;
					seg.rotation = start.rotation + (end.rotation - start.rotation) * prog;
					seg.scaling = start.scaling + (end.scaling - start.scaling) * prog;
					seg.hasVisRect = false;
				}
			}
			map.mapGrid.needsUpdate = true;
		}
	}
}
