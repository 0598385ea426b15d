/*
 * Decides once per process whether the application runs in OEM mode and, if it does, which
 * operators and sound effect files stay usable. The static constructor asks the native library for
 * the OEM flag and then fills two allow lists. Both fill methods return at once while the flag is
 * false, so outside OEM mode the lists stay empty and both check methods return false because they
 * test the flag first. In OEM mode an operator or sound effect counts as restricted unless it is
 * in its list. Only the static constructor writes the shared static state.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;

using CPixieLib = Braveren.Pixie.CPixie;
using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetWatcherService
{
    /// <summary>
    /// Callers need no setup call, because the runtime runs the static constructor before the first
    /// use of any member.
    /// </summary>
    public static class AssetOEMRestrictions
    {
        /// <summary>
        /// Written only by the static constructor, so InOEMMode and both checks see the same value
        /// for the life of the process.
        /// </summary>
        private static bool _OEM;
        /// <summary>
        /// Lookups use List.Contains, so an operator matches only if the default equality of
        /// OperatorId finds it equal to an entry.
        /// </summary>
        private static List<Braveren.TaltaNia.OperatorId> _AllowedOEMIds;
        /// <summary>
        /// Holds lowercase file names without folder or extension, the form
        /// SoundEffectIsOEMRestricted reduces a path to before comparing.
        /// </summary>
        private static List<String> _AllowedSEFiles;

        /// <summary>
        /// The order matters: _OEM must be set before InitOEMIdList and InitOEMSEList run, since
        /// each does nothing while the flag is false.
        /// </summary>
        static AssetOEMRestrictions()
        {
            _OEM = false;

            _AllowedOEMIds = new List<Braveren.TaltaNia.OperatorId>();
            _AllowedSEFiles = new List<String>();

            // The library object is created, initialised, queried and freed here. If any of these
            // calls throws, the type fails to initialise and every later access to this class
            // throws TypeInitializationException.
            CPixieLib pixie = new CPixieLib();
            pixie.PixieInit();
            _OEM = pixie.IsStudioOEM();
            pixie.PixieFree();

            InitOEMIdList();

            InitOEMSEList();
        }

        /// <summary>
        /// Reports the flag read at startup; no shown code changes it afterwards.
        /// </summary>
        public static bool InOEMMode { get { return _OEM; } }

        /// <summary>
        /// Returns true only in OEM mode and only when id is not in the allow list. Outside OEM
        /// mode it always returns false without looking at the list.
        /// </summary>
        public static bool OperatorIsOEMRestricted(Braveren.TaltaNia.OperatorId id)
        {
            return _OEM && (!_AllowedOEMIds.Contains(id));
        }

        /// <summary>
        /// The path is cut to its lowercase file name without extension before the lookup. For
        /// example, "C:\Sounds\Rain.WAV" becomes "rain", which is listed, so it is not restricted
        /// even in OEM mode. Outside OEM mode the path is never examined.
        /// </summary>
        public static bool SoundEffectIsOEMRestricted(string path)
        {
            return _OEM && (!_AllowedSEFiles.Contains(System.IO.Path.GetFileNameWithoutExtension(path).ToLower()));
        }

        /// <summary>
        /// Appends to the list without checking for duplicates, so it runs once, from the static
        /// constructor. Each entry passes three GUIDs in the order the OperatorId constructor takes
        /// them.
        /// </summary>
        private static void InitOEMIdList()
        {
            if (!_OEM)
            {
                return;
            }

            // Every entry from here through the Robot entry shares the same first GUID and repeats
            // its second GUID as the third.
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("00000000-a9c0-41d4-b6d5-4b640dfc052c"), new Guid("00000000-a9c0-41d4-b6d5-4b640dfc052c")));
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("48465803-5453-4142-6972-6c616e653100"), new Guid("48465803-5453-4142-6972-6c616e653100")));
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("48465803-5453-4242-616c-6c6f6f6e0000"), new Guid("48465803-5453-4242-616c-6c6f6f6e0000")));
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("48465803-5453-4242-6c6f-506965636573"), new Guid("48465803-5453-4242-6c6f-506965636573")));
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("48465803-5453-4642-6c79-4f6666000000"), new Guid("48465803-5453-4642-6c79-4f6666000000")));
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("48465803-5453-4742-6c61-427265616b00"), new Guid("48465803-5453-4742-6c61-427265616b00")));
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("48465803-5453-5042-6167-655065656c00"), new Guid("48465803-5453-5042-6167-655065656c00")));
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("48465803-5453-5342-6369-73736f727300"), new Guid("48465803-5453-5342-6369-73736f727300")));
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("48465803-5453-5342-7069-646572000000"), new Guid("48465803-5453-5342-7069-646572000000")));
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("48465803-5453-5742-6564-6742656c6c00"), new Guid("48465803-5453-5742-6564-6742656c6c00")));
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("48465803-5453-5742-696c-644375726c00"), new Guid("48465803-5453-5742-696c-644375726c00")));

            // Unlisted, but initially provided:
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("48465803-5453-4250-616c-53706c697400"), new Guid("48465803-5453-4250-616c-53706c697400")));   // BrilliantProSplit
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("48465803-5453-4550-7261-736572000000"), new Guid("48465803-5453-4550-7261-736572000000")));   // TextParser
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("48465803-5453-5050-6172-566f72746578"), new Guid("48465803-5453-5050-6172-566f72746578")));   // VarTextProp
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("48465803-5453-5350-6372-6f6c6c320000"), new Guid("48465803-5453-5350-6372-6f6c6c320000")));   // ScrollText
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("48465803-5453-5750-6172-700000000000"), new Guid("48465803-5453-5750-6172-700000000000")));   // TextWarp
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("48465803-5453-5252-6976-72446f6f7200"), new Guid("48465803-5453-5252-6976-72446f6f7200")));   // ARIVerticalRoll
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("fc07e0b6-707d-4659-944a-b5fe06671fb2"), new Guid("fc07e0b6-707d-4659-944a-b5fe06671fb2")));   // CutAway
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("aafc2c33-5d94-42a0-a87c-8720aaa3d682"), new Guid("aafc2c33-5d94-42a0-a87c-8720aaa3d682")));   // ForceField
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("9975ce3e-a107-4e5d-ac54-69988b6cfc91"), new Guid("9975ce3e-a107-4e5d-ac54-69988b6cfc91")));   // Plasma
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("fd2eed86-a94a-4231-8d97-860268981181"), new Guid("fd2eed86-a94a-4231-8d97-860268981181")));   // Cloud
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("8f5b33b6-5f78-4346-ba52-b5b9cc8f03c2"), new Guid("8f5b33b6-5f78-4346-ba52-b5b9cc8f03c2")));   // Aceleration
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("afb19fb8-ac81-4390-a713-51aa76a14068"), new Guid("afb19fb8-ac81-4390-a713-51aa76a14068")));   // Looper
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("55ca4d96-5202-4788-bc35-677674c89031"), new Guid("55ca4d96-5202-4788-bc35-677674c89031")));   // Rotator
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("35e7ce00-4872-11d0-90c3-0000e8ce8250"), new Guid("4e3ddc96-7cd6-4632-9c5d-88c727a9931a"), new Guid("4e3ddc96-7cd6-4632-9c5d-88c727a9931a")));   // Robot
            // From here on the second and third GUIDs of an entry differ, and the first GUID is no
            // longer always the same.
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("de43a45f-212e-41fe-8ffb-0f0203d79579"), new Guid("1ca9dc47-aa00-4bf0-b933-c22f4d2aa9ca"), new Guid("f6275354-5b68-4098-980c-9c55382cbabf")));   // SevenRGBA
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("92983a6d-9bfe-4753-96a4-1c7a633ec8eb"), new Guid("48c61578-ba3d-1488-c466-78ed2176e421"), new Guid("181c1e99-dffd-4138-8322-8e4d77e062a4")));   // BrilliantPlus

            // This group shares both its first and second GUIDs and differs only in the third.
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("de43a45f-212e-41fe-8ffb-0f0203d79579"), new Guid("56dc2c0d-98f9-4508-8dac-aea2f11b2229"), new Guid("ed429700-4662-4c69-a36c-790b4e764b5d")));   // Cust Trim
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("de43a45f-212e-41fe-8ffb-0f0203d79579"), new Guid("56dc2c0d-98f9-4508-8dac-aea2f11b2229"), new Guid("1d00d5a0-99ce-e4e8-a36c-790b4e764b5d")));   // Soft Blur
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("de43a45f-212e-41fe-8ffb-0f0203d79579"), new Guid("56dc2c0d-98f9-4508-8dac-aea2f11b2229"), new Guid("223c99db-d913-cf0b-a36c-790b4e764b5d")));   // Motion Blur
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("de43a45f-212e-41fe-8ffb-0f0203d79579"), new Guid("56dc2c0d-98f9-4508-8dac-aea2f11b2229"), new Guid("7896809e-b6a0-5a92-a36c-790b4e764b5d")));   // Static Checker
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("de43a45f-212e-41fe-8ffb-0f0203d79579"), new Guid("56dc2c0d-98f9-4508-8dac-aea2f11b2229"), new Guid("44c41490-277e-be61-a36c-790b4e764b5d")));   // Hydroc Origami
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("de43a45f-212e-41fe-8ffb-0f0203d79579"), new Guid("56dc2c0d-98f9-4508-8dac-aea2f11b2229"), new Guid("470c0fc8-57fd-bc1b-a36c-790b4e764b5d")));   // Lens Flare
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("de43a45f-212e-41fe-8ffb-0f0203d79579"), new Guid("56dc2c0d-98f9-4508-8dac-aea2f11b2229"), new Guid("dac2f79b-a106-3749-a36c-790b4e764b5d")));   // Mosaic
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("de43a45f-212e-41fe-8ffb-0f0203d79579"), new Guid("56dc2c0d-98f9-4508-8dac-aea2f11b2229"), new Guid("36d898de-2196-972e-a36c-790b4e764b5d")));   // 8 Bit
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("de43a45f-212e-41fe-8ffb-0f0203d79579"), new Guid("56dc2c0d-98f9-4508-8dac-aea2f11b2229"), new Guid("b6128424-af26-d0c2-a36c-790b4e764b5d")));   // Border
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("de43a45f-212e-41fe-8ffb-0f0203d79579"), new Guid("56dc2c0d-98f9-4508-8dac-aea2f11b2229"), new Guid("5a08eb61-2fb6-70a5-a36c-790b4e764b5d")));   // DVE
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("de43a45f-212e-41fe-8ffb-0f0203d79579"), new Guid("56dc2c0d-98f9-4508-8dac-aea2f11b2229"), new Guid("807a35eb-2a56-2ddc-a36c-790b4e764b5d")));   // Glow
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("de43a45f-212e-41fe-8ffb-0f0203d79579"), new Guid("56dc2c0d-98f9-4508-8dac-aea2f11b2229"), new Guid("6fb2635a-b367-1fd4-a36c-790b4e764b5d")));   // KeyColor
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("de43a45f-212e-41fe-8ffb-0f0203d79579"), new Guid("56dc2c0d-98f9-4508-8dac-aea2f11b2229"), new Guid("83a80c1f-33f7-bfb3-a36c-790b4e764b5d")));   // Color Correct2
            _AllowedOEMIds.Add(new Braveren.TaltaNia.OperatorId(new Guid("de43a45f-212e-41fe-8ffb-0f0203d79579"), new Guid("56dc2c0d-98f9-4508-8dac-aea2f11b2229"), new Guid("e2a02a64-a310-8936-a36c-790b4e764b5d")));   // Trails
        }

        /// <summary>
        /// Entries must be lowercase and carry no extension. SoundEffectIsOEMRestricted compares
        /// against the lowercased name without extension, so an entry such as "Rain.wav" would
        /// never match.
        /// </summary>
        private static void InitOEMSEList()
        {
            if (!_OEM)
            {
                return;
            }

            _AllowedSEFiles.Add("coldwind");
            _AllowedSEFiles.Add("gears");
            _AllowedSEFiles.Add("gulls");
            _AllowedSEFiles.Add("machinehum");
            _AllowedSEFiles.Add("rain");
            _AllowedSEFiles.Add("seawaves");
            _AllowedSEFiles.Add("windhowl");
        }
   }
}
