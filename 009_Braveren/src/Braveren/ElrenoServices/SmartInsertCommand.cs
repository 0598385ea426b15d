/*
 * Collects items to insert into a smart collection and the index to insert them at. Three setters
 * accept different info types and append them all to one shared list. The order of their calls
 * therefore sets the order of items in the list.
 */
using System;
using System.Collections.Generic;
using Braveren.ElrenoServices.Commands.Sequence;
using vfcore;


namespace Braveren.ElrenoServices
{
	[Serializable]
	internal class SmartInsertCommand : BaseSmartCommand, ISmartInsertCommand
	{
		protected UInt32? _insertIndex;
		
		/// <summary>
		/// Typed as Object so that record, ID and scene infos can share one list.
		/// </summary>
		protected readonly List<Object> _insertInfos;

		public override Boolean ProvidesProgress { get { return false; } }
		public override Boolean SubCommand { get { return false; } }
		public override Boolean ProtectDocumentVesion { get { return false; } }
		public override String Name { get { return "\"Insert Collections and Objects\""; } }
		public override String Description { get { return "\"Insert Objects into SmartCollection\""; } }

		public override Type GetPublicType()
		{
			return typeof(ISmartInsertCommand);
		}

		public SmartInsertCommand() 
			: base()
		{
			_insertInfos = new List<Object>();
			// Starts at UInt32.MaxValue rather than null, so the null test in OnIsInitialized
			// passes from construction on. Readiness then hinges on the list being non-empty.
			_insertIndex = UInt32.MaxValue;
		}
		
		public virtual RecordInsertInfo[] InsertInfos
		{
			// Each assignment appends rather than replaces: setting arrays of 2 and then 3 infos
			// leaves 5 entries, duplicates included. A null array throws at value.Length.
			set
            {
                for (int i = 0; i < value.Length; i++)
                    _insertInfos.Add(value[i]);
            }
		}
		
		public virtual IDInsertInfo[] IDInsertInfos
		{
			set
			{
				for (int i = 0; i < value.Length; i++)
					_insertInfos.Add(value[i]);
			}
		}
		
		public virtual SceneInsertInfo[] SceneInsertInfos
		{
			set
			{
				for (int i = 0; i < value.Length; i++)
					_insertInfos.Add(value[i]);
			}
		}
		
		public virtual UInt32 InsertIndex
		{
			set
			{
				_insertIndex = value;
				GC.KeepAlive(this);
			}
		}
	
		public override Boolean OnIsInitialized()
		{
			return (null != _insertIndex && 0 < _insertInfos.Count) ? true : false;
		}

	} // end of class SmartInsertCommand

} // end of namespace Braveren.ElrenoServices
