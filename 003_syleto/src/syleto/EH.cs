/*
 * Generic list wrapper over alt that subclasses specialize by supplying wk for sorting and LA for
 * each item's key. Lookups by key go through keyIndex, an uppercased key-to-position map that
 * BuildIndex builds lazily. Any call that reorders, replaces or extends alt through this class (E,
 * k, O, R) sets keyIndex to null, so the next key lookup rebuilds it. A bad index or key is
 * reported through the virtual Lr and LL hooks, which throw LC unless overridden.
 */
using System;
namespace syleto
{
	internal abstract class EH<TItem>
	{
		protected internal diu<TItem> alt;
		/// <summary>
		/// Null means stale; BuildIndex rebuilds it on demand.
		/// </summary>
		private dNk<string, int> keyIndex;
		public abstract int wk(TItem first, TItem second);
		protected internal abstract string LA(TItem item);
		protected internal EH(TItem[] items)
		{
			this.alt = new diu<TItem>();
			for (int index = 0; index < items.Length; index++)
			{
				this.alt.Add(items[index]);
			}
		}
		public int V()
		{
			int count = this.alt.m();
			return count;
		}
		public void E()
		{
			this.alt.C(new Comparison<TItem>(this.wk));
			this.H();
		}
		public void J(int mode, string pattern)
		{
			this.k(mode, pattern, null);
		}
		public void k(int mode, string pattern, string property)
		{
			// The pattern is lowercased once, and each item's value goes through ib.TK before the
			// mode test. Items whose value is null are always dropped, and a mode outside 1 to 5
			// keeps every other item. Example: mode 2 with pattern "Ab" keeps items whose
			// transformed value starts with "ab".
			pattern = pattern.ToLower();
			diu<TItem> matches = new diu<TItem>();
			using (dmv<TItem> enumer = this.alt.x())
			{
				while (enumer.MoveNext())
				{
					TItem item = enumer.Current;
					// When a property is given, the base wh returns null, so every item is dropped
					// unless a subclass overrides wh.
					string value = (property == null) ? this.LA(item) : this.wh(item, property);
					if (value != null)
					{
						value = ib.TK(value);
						bool match = true;
						switch (mode)
						{
						case 1:
							match = dmr.u(value, pattern);
							break;
						case 4:
							match = value.Contains(pattern);
							break;
						case 2:
							match = value.StartsWith(pattern);
							break;
						case 3:
							match = value.EndsWith(pattern);
							break;
						case 5:
							match = ib.Li(pattern, value);
							break;
						}
						if (match)
						{
							matches.Add(item);
						}
					}
				}
			}
			this.alt = matches;
			this.H();
		}
		public void C(EH<TItem> other)
		{
			this.O(other, null);
		}
		public void O(EH<TItem> other, string key)
		{
			// A non-null key copies only that one item from other, and only if other has it; a
			// null key appends all of other's items.
			if (key != null)
			{
				if (other.Q(key))
				{
					this.alt.Add(other.l(key));
					this.keyIndex = null;
				}
			}
			else
			{
				this.alt.a(other.alt);
				this.keyIndex = null;
			}
		}
		public void R(TItem item)
		{
			this.alt.Add(item);
			this.keyIndex = null;
		}
		public virtual string wn(int index, string property)
		{
			throw new LC("ColumnCollection", "Not Implemented.");
		}
		public virtual string wn(string key, string property)
		{
			throw new LC("ColumnCollection", "Not Implemented.");
		}
		public virtual string[] wB(int index, string property)
		{
			throw new LC("ColumnCollection", "Not Implemented.");
		}
		public virtual string[] Lq(string key)
		{
			throw new LC("ColumnCollection", "Not Implemented.");
		}
		public bool Q(string key)
		{
			try
			{
				this.BuildIndex();
				// Keys are matched uppercased, with null treated as ""; any exception during the
				// index build or lookup yields false.
				string upperKey = (key == null) ? "" : key.ToUpper();
				return this.keyIndex.ContainsKey(upperKey);
			}
			catch (Exception)
			{
				return false;
			}
		}
		public void H()
		{
			this.keyIndex = null;
		}
		public bool b()
		{
			bool empty = this.alt == null || !(this.alt.m() > 0);
			return empty;
		}
		public TItem p(int index)
		{
			TItem result;
			// Valid positions are 0 to count minus 1; otherwise Lr runs, and default(TItem) is
			// returned only if an override of Lr does not throw.
			if (index > -1 && index < this.alt.m())
			{
				result = this.alt.Yr(index);
			}
			else
			{
				this.Lr(index);
				result = default(TItem);
			}
			return result;
		}
		internal diu<TItem> l()
		{
			// Returns the alt list object itself, not a copy.
			diu<TItem> items = this.alt;
			return items;
		}
		protected internal virtual void Lr(int index)
		{
			throw new LC("Collection", "The index '" + index + "' is out of range.");
		}
		protected internal virtual void LL(string key)
		{
			throw new LC("Collection", "The key '" + key + "' can't be found in the collection");
		}
		protected internal virtual string wh(TItem item, string property)
		{
			string result = null;
			return result;
		}
		protected internal TItem l(string key)
		{
			this.BuildIndex();
			string upperKey = (key == null) ? "" : key.ToUpper();
			TItem result;
			if (this.keyIndex.ContainsKey(upperKey))
			{
				int position = this.keyIndex.W(upperKey);
				result = this.alt.Yr(position);
			}
			else
			{
				this.LL(key);
				result = default(TItem);
			}
			return result;
		}
		protected internal int Q(string first, string second)
		{
			// Compares the lowercased values, and null sorts before any string: Q(null, "a") is
			// -1, but Q("a", null) is 0, as is Q(null, null).
			first = (first == null) ? null : first.ToLower();
			second = (second == null) ? null : second.ToLower();
			int result;
			if (first != null)
			{
				result = (second == null) ? 0 : first.CompareTo(second);
			}
			else
			{
				result = (second == null) ? 0 : -1;
			}
			return result;
		}
		private void BuildIndex()
		{
			if (this.keyIndex == null)
			{
				this.keyIndex = new dNk<string, int>();
				int position = -1;
				using (dmv<TItem> enumer = this.alt.x())
				{
					while (enumer.MoveNext())
					{
						TItem item = enumer.Current;
						// Position advances for every item, including ones whose name ib.TO
						// rejects and that are left out, so stored positions stay equal to indices
						// in alt.
						position++;
						string name = this.LA(item);
						if (!ib.TO(name))
						{
							this.keyIndex.d(name.ToUpper(), position);
						}
					}
				}
			}
		}
	}
}
