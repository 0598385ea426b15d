using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Braveren.AppFramework;

namespace LorveTro
{
	partial class CNGRTSourcePlayer
	{
		private partial class PlayeeRegistry
		{
			/// <summary>
			/// Keeps the marks of a playee; a playee seen before keeps its slot, a new one takes
			/// the current slot (the oldest entry's, once all are used). The slot is written to
			/// the settings at once.
			/// </summary>
			public void SetEntry(CPlayeeId playeeId, Braveren.TaltaNia.MTime markIn, Braveren.TaltaNia.MTime markOut)
			{
				if (playeeId == null)
				{
					return;
				}
				PlayeeRegistryEntry entry;
				lock (this)
				{
					if (_dictionary.TryGetValue(playeeId, out entry))
					{
						entry.MarkIn = markIn;
						entry.MarkOut = markOut;
					}
					else
					{
						int index = _currentEntry;
						CPlayeeId replaced = null;
						foreach (System.Collections.Generic.KeyValuePair<CPlayeeId, PlayeeRegistryEntry> pair in _dictionary)
						{
							if (pair.Value.Index == index)
							{
								replaced = pair.Key;
								break;
							}
						}
						if (replaced != null)
						{
							_dictionary.Remove(replaced);
						}
						entry = new PlayeeRegistryEntry(markIn, markOut, index);
						_dictionary[playeeId] = entry;
						IncrementEntryCount();
					}
					Save(playeeId, entry);
				}
			}

			/// <summary>
			/// Reads the stored slots back; a slot whose playee cannot be read is left empty.
			/// </summary>
			private void Load()
			{
				if (_iSettings == null)
				{
					return;
				}
				_currentEntry = _iSettings.ReadSettingInt(GetListPath(), GetCurrentEntryValueTag(), 0);
				if (_currentEntry < 0 || _currentEntry >= _entryCountMax)
				{
					_currentEntry = 0;
				}
				for (uint index = 0; index < (uint)_entryCountMax; index++)
				{
					CPlayeeId playeeId;
					try
					{
						// Read back as Save writes it, through the settings, which limit the stored types.
						playeeId = _iSettings.ReadObjectBin<CPlayeeId>(GetEntryPath(index), GetPlayeeTag(), null);
					}
					catch (Exception)
					{
						continue;
					}
					if (playeeId == null)
					{
						continue;
					}
					Braveren.TaltaNia.MTime markIn = _iSettings.ReadSettingDouble(GetEntryPath(index), GetMarkInTag(), 0.0);
					Braveren.TaltaNia.MTime markOut = _iSettings.ReadSettingDouble(GetEntryPath(index), GetMarkOutTag(), 0.0);
					_dictionary[playeeId] = new PlayeeRegistryEntry(markIn, markOut, (int)index);
				}
			}

			private void Save(CPlayeeId playeeId, PlayeeRegistryEntry entry)
			{
				if (_iSettings == null)
				{
					return;
				}
				string path = GetEntryPath((uint)entry.Index);
				_iSettings.WriteObjectBin(path, GetPlayeeTag(), playeeId);
				_iSettings.WriteSettingDouble(path, GetMarkInTag(), entry.MarkIn);
				_iSettings.WriteSettingDouble(path, GetMarkOutTag(), entry.MarkOut);
				_iSettings.WriteSettingInt(GetListPath(), GetCurrentEntryValueTag(), _currentEntry);
			}
		}
	}
}
