/*
 * Base model for DVD editor components. It tracks the menu info, the document, and the DVD project
 * found at the document's root object, and calls InitializeModel whenever a setter leaves both
 * menu info and document set. Document Changed events are re-posted to the application dispatcher
 * and reach derived classes through OnDocumentChangedUIThread. Scene colours and brushes come from
 * static skin resource lists that are loaded once and shared by every instance, with white as the
 * fallback.
 */
using System.Collections;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
	public abstract class BaseDVDEditorModel : CommandEnabledModel, IPublicInterface, IBaseDVDEditorComponentsModel, IBaseDVDEditorModel
	{
		#region Fields

		private IDVDMenuInfo				_dvdMenuInfo;
		private IDVDProject					_project;
		private IDocument					_document;
		private Dispatcher					_appDispatcher;
		public delegate	void	OnDocumentChangedDelegate( IDocument Document, DocumentChangedEventArgs changedArgs );

		private  Color				fallBackColor = System.Windows.Media.Colors.White;

		/// <summary>
		/// Filled on the first construction that runs while Application.Current exists. A list
		/// stays null if its resource is not an ArrayList, and the getters then return the
		/// fallback.
		/// </summary>
		private static ArrayList	Colors;
		private static ArrayList	SelectedMenuColors;
		private static ArrayList	Brushes;
		private static Brush		UnlinkedBrush;
		#endregion

		#region Prop

		/// <summary>
		/// Get a text description of the model.
		/// </summary>
		public abstract string Description { get; }
		public abstract void	InitializeModel();
		protected abstract void ForceDocumentUpdate();
		public abstract void	OnDocumentSet(); 
		
		public IDVDMenuInfo DVDMenuInfo
		{
			get
			{
				return _dvdMenuInfo;
			}
			set
			{
				_dvdMenuInfo = value;
				// The derived hook runs before the initialization check, so it can prepare state
				// that InitializeModel reads.
				OnDVDMenuInfoSet();
				TryInitializeModel();
			}
		}

		public virtual void OnDVDMenuInfoSet()
		{
		}

		/// <summary>
		/// This runs on every set of either property while both are non-null, so InitializeModel
		/// may run more than once.
		/// </summary>
		private void TryInitializeModel()
		{
			if( DVDMenuInfo != null && Document != null )
			{
				InitializeModel();
			}
		}

		public void UnHookDocumentChanges()
		{
			if ( _document != null )
			{
				_document.Changed -= OnDocumentChanged;
			}
		}

		public void HookDocumentChanges()
		{
			// Unhooking first keeps the handler from being attached twice when this is called
			// repeatedly.
			UnHookDocumentChanges();

			if ( _document != null )
			{
				_document.Changed += OnDocumentChanged;
				
				// Lets the derived class refresh from the current document state once it is
				// listening.
				ForceDocumentUpdate();
			}
		}

		public IDocument	Document
		{
			get
			{
				return _document;
			}
			set
			{
				// The old document's handler is detached before replacing it. Setting null clears
				// the project and skips OnDocumentSet and initialization.
				if ( _document != null )
				{
					// Unregister our document changed event.
					_document.Changed-= OnDocumentChanged;
				}
				
				_document = value;
				UpdateProject();

				if(_document != null)
				{
					_document.Changed += OnDocumentChanged;
				
					OnDocumentSet();

					TryInitializeModel();
				}
			}
		}

		private void UpdateProject()
		{
			if ( Document != null )
			{
				IObjectSnapshot snapshot = Document.GetObject(Document.RootObjectId);
				// Project stays null unless the root object is an IDVDProject.
				if( snapshot.Is<IDVDProject>() )
				{
					_project = snapshot.As<IDVDProject>();
					return;
				}
			}

			_project = null;
		}

		public IDVDProject Project
		{
			get
			{
				return _project;
			}
		}

		public IDVDBucket Bucket
		{
			get
			{
				// Returns the first bucket, or null when there is no project or it has no buckets.
				if ( Project != null && Project.BucketCount > 0 )
					return Project.GetBucket( 0 ); // only ever 1 bucket per project.

				return null;
			}
		}

		public ID BucketId
		{
			get
			{
				if ( Bucket != null )
				{
					return Bucket.ObjectId;
				}

				return null;
			}
		}

		public IDVDEditorModel EditorModel
		{
			get
			{
				if ( ParentModel is IDVDEditorModel )
				{
					return ParentModel as IDVDEditorModel;
				}

				return null;
			}
		}

		private void OnDocumentChanged( object sender, DocumentChangedEventArgs e )
		{
			// Marshal the event onto the application thread.
			if ( AppDispatcher != null && sender is IDocument )
			{
				// Changed can be raised off the UI thread, so the event is posted asynchronously
				// at Send priority. Events without a dispatcher or with a non-IDocument sender are
				// dropped.
				AppDispatcher.BeginInvoke( DispatcherPriority.Send, new OnDocumentChangedDelegate( OnDocumentChangedUIThread ), sender as IDocument, e );
			}
		}

		/// <summary>
		/// Passes the document changed event onto the applications UI thread. Derived classes can override to 
		/// handle changes without having to marshal it themselves.
		/// </summary>
		public virtual void	OnDocumentChangedUIThread( IDocument SenderDocument, DocumentChangedEventArgs changedArgs )
		{
			// NOP
		}

		protected Dispatcher AppDispatcher
		{
			get
			{
				// Cached on first access. This reads Application.Current without a null check.
				if ( _appDispatcher == null )
				{
					_appDispatcher = Application.Current.Dispatcher;
				}

				return _appDispatcher;
			}
		}
		#endregion

		#region Resource methods

		public BaseDVDEditorModel()
		{
			CreateColors();
		}
		private void CreateColors()
		{
			// Without a running Application the static lists stay null, and every getter returns
			// the fallback.
			if ( Application.Current == null )
				return;

			if ( Colors == null )
			{
				object resource = Application.Current.FindResource( "Skin02_DVDColors_Color" );
				if ( resource is ArrayList )
				{
					Colors = resource as ArrayList;
				}
			}

			if ( SelectedMenuColors == null )
			{
				object resource = Application.Current.FindResource( "Skin02_DVDSelectedColors_Color" );
				if ( resource is ArrayList )
				{
					SelectedMenuColors = resource as ArrayList;
				}
			}

			if ( Brushes == null )
			{
				object resource = Application.Current.FindResource( "Skin02_DVDBrushes_Brush" );
				if ( resource is ArrayList )
				{
					Brushes = resource as ArrayList;
				}
			}

			if ( UnlinkedBrush == null )
			{
				object resource = Application.Current.FindResource( "Skin02_DVDUnlinkedButton_Brush" );
				if ( resource is Brush )
				{
					UnlinkedBrush = resource as Brush;
				}
			}
		}

		protected Color GetColor( uint sceneSeqIndex )
		{
			if ( Colors == null || Colors.Count == 0 )
				return fallBackColor;

			// The index wraps around the list. For example, with 5 colours, index 7 gives 7 % 5 =
			// 2. An entry that is not a Color yields the fallback.
			object resource = Colors[(int)( sceneSeqIndex ) % Colors.Count ];
			if ( resource is Color )
				return (Color)resource;

			return fallBackColor;
		}

		protected Color GetSelectedColor( uint sceneSeqIndex )
		{
			if ( SelectedMenuColors == null || SelectedMenuColors.Count == 0 )
				return fallBackColor;

			object resource = SelectedMenuColors[ (int)( sceneSeqIndex ) % SelectedMenuColors.Count ];
			if ( resource is Color )
				return (Color)resource;

			return fallBackColor;
		}

		protected Brush GetBrush( uint sceneSeqIndex )
		{
			if ( Brushes == null || Brushes.Count == 0 )
				return new SolidColorBrush( fallBackColor );

			object resource = Brushes[ (int)( sceneSeqIndex ) % Brushes.Count ];
			if ( resource is Brush )
				return resource as Brush;

			return new SolidColorBrush( fallBackColor );
		}

		protected Brush GetUnlinkedBrush()
		{
			if ( UnlinkedBrush == null )
				return new SolidColorBrush( fallBackColor );
			
			return UnlinkedBrush;
		}


		#endregion

		#region Commands

		public override bool Shutdown()
		{
			if ( Document != null )
			{
				Document.Changed -= OnDocumentChanged;
			}

			// Setting null through the property also clears the project. It also runs the setter's
			// detach again on a document already unhooked.
			Document = null;

			return base.Shutdown();
		}

		#endregion
	}
}
