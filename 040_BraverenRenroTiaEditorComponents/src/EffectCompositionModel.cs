/*
 * Builds a two-group checklist of effects (video and audio) from an effect collection, keeps
 * AnyEffectSelected in step with the boxes, and saves the checked effects as a new document that
 * is then imported into the asset database. Each checkbox is keyed by a running index, and Save
 * finds an effect's box by walking the collection again with the same skip and count rules as
 * BagFromEffects. If those two walks ever differ, the keys point at the wrong effects. EditBag
 * builds the bag on first read with every box checked. The static EffectNamesFromDBItem reads
 * effect names back from a stored composition.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.IO;
using Path = System.IO.Path;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public class EffectCompositionModel : Model
    {
        private bool _AnyEffectSelected;

        /// <summary>
        /// Stays null until EditBag or BagFromEffects runs, and again when there is no collection
        /// or no effect qualifies; Save returns false while it is null.
        /// </summary>
        private ValuePropertyBag _editBag = null;
        private string _name;
        private IEffectCollection _iEC = null;
        /// <summary>
        /// The default folder and name come from StringTranslator in the constructor and are used
        /// only by PrepareFileName.
        /// </summary>
        string _defaultPath;
        string _defaultName;

        /// <summary>
        /// PrepareFileName appends this suffix, and Save strips it again to form the asset display
        /// name.
        /// </summary>
        public static readonly string EffectCompositionFileType = ".EffectComposition.AXP";
        public static readonly string AssetTypeString = "EffectComposition";

        public EffectCompositionModel( string name, IEffectCollection iEC )
        {
            _name = name;
            _iEC = iEC;
            string   effectCompostionSubDir = StringTranslator.GetString("Desktop.EffectCompositionsBraverenPath");
            // The default folder is a translated subfolder of the user's Personal (Documents)
            // folder.
            _defaultPath = Path.Combine (Environment.GetFolderPath(Environment.SpecialFolder.Personal), effectCompostionSubDir);
            _defaultName = StringTranslator.GetString("Desktop.NewEffectCompositionName");
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        public ValuePropertyBag EditBag
        {
            get
            {
                // The first read checks both categories, so every listed effect starts selected.
                if (_editBag == null)
                {
                    SourceCategories checkedCats = SourceCategories.Video | SourceCategories.Audio;
                    BagFromEffects (checkedCats);
                }
                return _editBag;
            }
        }

        /// <summary>
        /// checkedCats sets the initial state of each group's boxes. For example, passing only
        /// Audio leaves every video box unchecked and every audio box checked.
        /// </summary>
        public void BagFromEffects( SourceCategories checkedCats )
        {
            if (_iEC == null)
            {
                _editBag = null;
                return;
            }
            ValuePropertyBag AudioEffectsEBag = new ValuePropertyBag();
            AudioEffectsEBag.Name = "Audio Effects";
            // The group label comes from application resources when that key exists; otherwise the
            // English fallback stays.
            if (System.Windows.Application.Current.Resources.Contains("Braveren.RenroTia.EditorComponents.Util.EffectCompostion.AudioEffects"))
            {
                AudioEffectsEBag.Name = System.Windows.Application.Current.Resources["Braveren.RenroTia.EditorComponents.Util.EffectCompostion.AudioEffects"] as string;
            }
            AudioEffectsEBag.IsExpanded = true;

            ValuePropertyBag VideoEffectsEBag = new ValuePropertyBag();
            VideoEffectsEBag.Name = "Video Effects";
            if (System.Windows.Application.Current.Resources.Contains("Braveren.RenroTia.EditorComponents.Util.EffectCompostion.VideoEffects"))
            {
                VideoEffectsEBag.Name = System.Windows.Application.Current.Resources["Braveren.RenroTia.EditorComponents.Util.EffectCompostion.VideoEffects"] as string;
            }
            VideoEffectsEBag.IsExpanded = true;

            bool addAudio = false;
            bool addVideo = false;
            int countEffect = 0;
            foreach (IEffect effect in _iEC)
            {
                if (effect != null)
                {
                    // Effects whose video property has this operator ID are left out of the list
                    // and do not use up an index.
                    OperatorId vidFiltId = new OperatorId(new Guid("DE43A45F-212E-41fe-8FFB-0F0203D79579"), new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D"), new Guid("EF33C5A0-EA2E-4D29-8243-63B1EFB4DA8C"));
                    ICategories categ = effect.As<ICategories>();
                    if (categ != null)
                    {
                        SourceCategories cats = categ.Categories;
                        // Video is tested first, so an effect flagged as both video and audio
                        // appears only in the video group.
                        if ((cats & SourceCategories.Video) == SourceCategories.Video)
                        {
                            IOperatorProperty iop = effect.GetProperty(SourceCategories.Video);
                            if (iop != null)
                            {
                                if (iop.ID == vidFiltId)
                                {
                                    continue;
                                }
                            }
                            // The property key is the running index as text, and the initial value
                            // is true when checkedCats includes Video.
                            ValuePropertyBool ebool = new ValuePropertyBool(countEffect.ToString(), effect.Name, "", ((checkedCats & SourceCategories.Video) == SourceCategories.Video), true, true, false, null, null);
                            VideoEffectsEBag.Add(ebool);
                            addVideo = true;
                        }
                        else if ((cats & SourceCategories.Audio) == SourceCategories.Audio)
                        {
                            ValuePropertyBool ebool = new ValuePropertyBool(countEffect.ToString(), effect.Name, "", ((checkedCats & SourceCategories.Audio) == SourceCategories.Audio), true, true, false, null, null);
                            AudioEffectsEBag.Add(ebool);
                            addAudio = true;
                        }
                        // The index advances for every non-skipped effect that has ICategories,
                        // including effects in neither category. For example, [video, skipped
                        // filter, audio] yields keys "0" and "1".
                        ++countEffect;
                    }
                }
            }

            if (addAudio || addVideo)
            {
                _editBag = new ValuePropertyBag();
                if (addVideo)
                {
                    _editBag.Add(VideoEffectsEBag);
                }
                if (addAudio)
                {
                    _editBag.Add(AudioEffectsEBag);
                }
                // AnyEffectSelected is recomputed whenever a box in the new bag changes.
                _editBag.ChangeEvent += OnBagChanged;
                AnyEffectSelected = CheckForTrueBoolParam(_editBag);
            }
            else
            {
                _editBag = null;
                AnyEffectSelected = false;
            }
        }

        private void OnBagChanged(ValuePropertyBase sender, string propertyName)
        {
            AnyEffectSelected = CheckForTrueBoolParam(_editBag);
        }

        /// <summary>
        /// Walks the bag depth-first and returns at the first checked bool; nested bags recurse,
        /// and any other property type counts as false.
        /// </summary>
        private bool CheckForTrueBoolParam (ValuePropertyBase param)
        {
            if (param is ValuePropertyBag)
            {
                foreach (ValuePropertyBase vpb in (param as ValuePropertyBag).Bag.ValuePropertyList)
                {
                    if (CheckForTrueBoolParam (vpb))
                    {
                        return true;
                    }
                }
            }
            else if (param is ValuePropertyBool)
            {
                return (param as ValuePropertyBool).Value;
            }
            return false;
        }

        public bool AnyEffectSelected
        {
            get   { return _AnyEffectSelected; }
            // The change notification fires only when the value actually flips, so repeated
            // rechecks with the same result stay silent.
            set
            {
                if (_AnyEffectSelected != value)
                {
                    _AnyEffectSelected = value;
                    OnPropertyChanged("AnyEffectSelected");
                }
            }
        }

        /// <summary>
        /// Turns a user-entered name into a full path under the default folder. For example, "Warm"
        /// becomes the default folder plus "Warm.EffectComposition.AXP". A rooted FileName is
        /// returned as is, because Path.Combine returns a rooted second argument unchanged.
        /// </summary>
        public string PrepareFileName( string FileName, bool rememberPathAsUsed )
        {
            string ret;
            if (string.IsNullOrWhiteSpace(FileName))
            {
                // A blank name falls back to the translated default name. FileUtil.AutonameFile
                // adjusts that path, and only its file name part is kept and re-rooted in the
                // default folder.
                FileName = (_defaultName + EffectCompositionFileType);
                ret = Path.Combine (_defaultPath, FileName);
                ret = Path.Combine(_defaultPath, Path.GetFileName(FileUtil.AutonameFile( ret, rememberPathAsUsed )));
                return ret;
            }

            // EndsWith is case-sensitive, so a name ending in a differently cased suffix gets the
            // suffix added a second time.
            if (!FileName.EndsWith(EffectCompositionFileType))
            {
                FileName += EffectCompositionFileType;
            }
            ret = Path.Combine (_defaultPath, FileName);
            return ret;
        }

        /// <summary>
        /// Returns false when there is no collection, no bag, no document manager, no checked
        /// effect or a failed save. Otherwise it returns the result of the asset database import,
        /// or false if that service is absent.
        /// </summary>
        public bool Save( string FileName )
        {
            if ((_iEC == null) || (_editBag == null))
            {
                return false;
            }

            FileName = PrepareFileName(FileName, true);
            
            IDocumentManager docMgr = PublicInterface.Get<IDocumentManager>();
            if (docMgr == null)
            {
                return false;
            }

            List<IEffect> selectedEffects = new List<IEffect>();
            int countEffect = 0;
            foreach (IEffect iEffect in _iEC)
            {
                if (iEffect != null)
                {
                    // Skip and count exactly as BagFromEffects does, so the keys line up.
                    ICategories categ = iEffect.As<ICategories>();
                    if (categ == null)
                    {
                        continue;
                    }
                    if ((categ.Categories & SourceCategories.Video) == SourceCategories.Video)
                    {
                        OperatorId vidFiltId = new OperatorId(new Guid("DE43A45F-212E-41fe-8FFB-0F0203D79579"), new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D"), new Guid("EF33C5A0-EA2E-4D29-8243-63B1EFB4DA8C"));
                        IOperatorProperty iop = iEffect.GetProperty(SourceCategories.Video);
                        if ((iop != null) && (iop.ID == vidFiltId))
                        {
                            continue;
                        }
                    }
                    // A missing key or a non-bool property counts as unchecked.
                    ValuePropertyBool bProp = _editBag.GetProperty(countEffect.ToString()) as ValuePropertyBool;
                    if ((bProp != null) && (bProp.Value))
                    {
                        selectedEffects.Add(iEffect);
                    }
                    ++countEffect;
                }
            }

            if (selectedEffects.Count == 0)
            {
                return false;
            }

			// The temporary document is closed whether or not the save succeeded.
			uint docId = docMgr.NewFXCollectionDocument(selectedEffects);
            bool ret = docMgr.SaveDocument(docId, FileName, false, true, false);
            docMgr.CloseDocument(docId);

            if (ret)
            {
                IAssetDbImport iadbi = PublicInterface.Get<IAssetDbImport>();
                if (iadbi != null)
                {
                    DbFileRecord recordInfo = null;
                    ImportInfo info = new ImportInfo();

                    info.DisplayName = Path.GetFileName(FileName);
                    // The display name cuts the file name at the first occurrence of the suffix.
                    // For example, "Warm.EffectComposition.AXP" becomes "Warm".
                    info.DisplayName = info.DisplayName.Remove(info.DisplayName.IndexOf(EffectCompositionFileType));

                    ret = iadbi.ImportFile(FileName, true, info, ref recordInfo);
                }
                else
                {
                    ret = false;
                }
                
            }

            return ret;
        }

        /// <summary>
        /// Resolves the name as PrepareFileName does, without the autoname step because blank names
        /// return false first, and reports whether that file already exists.
        /// </summary>
        public bool NameExists (string FileName)
        {
            if (string.IsNullOrWhiteSpace(FileName))
            {
                return false;
            }
            FileName = PrepareFileName(FileName, false);

            return File.Exists( FileName );
        }

        /// <summary>
        /// Opens the stored document read-only by its database GUID and lists the effect names of
        /// its root collection in order. It returns an empty list when the manager or document is
        /// unavailable, or when the root object is not an effect collection.
        /// </summary>
        public static List<string> EffectNamesFromDBItem( Guid dbGuid )
        {
            List<string> ret = new List<string>();
            IDocumentManager docMgr = PublicInterface.Get<IDocumentManager>();
            if (docMgr == null)
            {
                return ret;
            }
            IDocument doc = docMgr.OpenReadOnlyDocument(dbGuid);
            if (doc == null)
            {
                return ret;
            }
            IObjectSnapshot os = doc.GetObject(doc.RootObjectId);
            if (os != null)
            {
                IEffectCollection iEC = os.As<IEffectCollection>();
                if (iEC != null)
                {
                    // The collection is used through its ICollection and IList views to get the
                    // count and indexed items.
                    for (int i = 0; i < ((ICollection<IEffect>)iEC).Count; ++i)
                    {
                        ret.Add(((IList<IEffect>)iEC)[i].Name);
                    }
                }
            }
            // The close is reached only after a document was opened, so every successful open is
            // matched by a close.
            docMgr.CloseDocument(doc.DocumentId);
            return ret;
        }
    }
}
