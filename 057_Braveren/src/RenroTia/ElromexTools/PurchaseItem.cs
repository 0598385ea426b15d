/*
 * Looks up and buys items from a category tree fetched through IPPAdapter.GetItems, and restores
 * earlier purchases. Static state is shared by every instance: _isIPPInitialized gates Restore,
 * and InitializeIPP must succeed before Restore does anything. Restore first fills _Dict_ID_Data
 * with an install key and folder per item id. It then hands RestorePurchasesCallback to
 * IPPAdapter.RestorePurchases; the callback reads that map and records handled ids in
 * _Dict_ID_Key, which GetRestoredList returns. The instance helpers fetch a fresh tree through the
 * locked static GetItems on every call, then search it depth first, checking a node's own items
 * before descending into its children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Xml.XPath;
using System.Windows;
using System.Windows.Interop;
using IPPCS;

namespace Braveren.RenroTia.ElromexTools
{
    public class PurchaseItem
    {
        /// <summary>
        /// Set only after IPPAdapter.Initialize reports success and cleared only after Uninitialize
        /// does; Restore returns false while it is false.
        /// </summary>
        private static bool _isIPPInitialized = false;
        /// <summary>
        /// One shared lock object, so every tree fetch in the process is serialized no matter which
        /// instance or subclass asks.
        /// </summary>
        private static object IppGetItemLock = new object();

        /// <summary>
        /// Item id mapped to (install key, install folder), rebuilt by each Restore and read by
        /// RestorePurchasesCallback; an empty key means the item is restored without installing.
        /// </summary>
        private static SortedList<string, KeyValuePair<string,string>> _Dict_ID_Data = new SortedList<string,KeyValuePair<string,string>>();
        /// <summary>
        /// Item ids the restore callback found in _Dict_ID_Data, mapped to their install key
        /// (possibly empty); exposed by GetRestoredList.
        /// </summary>
        private static SortedList<string, string> _Dict_ID_Key = new SortedList<string, string>();
        public static IPPCS.IPP_Result GetItems(string currencyCode, out IPP_CategoryNode categoriesOut)
        {
            // GetItems may be called simultaneously from different threads. This isn't supported by the IPP client lib.
            // Therefore - serialize the calls with a lock.
            lock (PurchaseItem.IppGetItemLock)
            {
                return IPPAdapter.GetItems(out categoriesOut);
            }
        }
        /// <summary>
        /// Initialize IPP
        /// </summary>
        /// <returns></returns>
        public static bool InitializeIPP()
        {
            // A second call returns false even though IPP is ready, so the result means
            // "initialized by this call", not "is initialized".
            if (_isIPPInitialized) return false;
            string vendorID = "<IPP_VENDOR_ID>";
            string language = GetLanguage();
            string appInfo = "Application=" + "RalveTia Startup";
            string ipp_folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Pinnacle\\IPP";
            if (IPPAdapter.Initialize(vendorID, language, ipp_folder, false, appInfo) == IPP_Result.IPP_RESULT_SUCCESS)
            {
                _isIPPInitialized = true;
            }
            // True only when this call's Initialize succeeded; on failure the flag stays false and
            // a later call retries.
            return _isIPPInitialized;
        }
        /// <summary>
        /// Uninitialize IPP
        /// </summary>
        /// <returns></returns>
        public static bool UninitializeIPP()
        {
            // Mirrors InitializeIPP: false if nothing was initialized, and if Uninitialize fails
            // the flag stays true and false is returned.
            if (!_isIPPInitialized) return false;
            if (IPPAdapter.Uninitialize() == IPP_Result.IPP_RESULT_SUCCESS)
            {
                _isIPPInitialized = false;
            }
            return !_isIPPInitialized;
        }
        /// <summary>
        /// Restore purchased items on this machine.
        /// </summary>
        /// <param name="parentWindow">Owner window of the restore dialog; the main window is used if null</param>
        /// <param name="restoreList">Restore keys and their install folders</param>
        /// <returns></returns>
        public static bool Restore(Window parentWindow, SortedList<string,string> restoreList)
        {
            // Restore needs InitializeIPP to have succeeded first; otherwise nothing is fetched
            // and the callback is never registered.
            if (!_isIPPInitialized) return false;

            IPP_CategoryNode tree;
            tree = null;
            // A failed tree fetch aborts before the maps are cleared, so the previous restore
            // results stay readable through GetRestoredList.
            if (GetItems(null, out tree) != IPPCS.IPP_Result.IPP_RESULT_SUCCESS)
            {
                return false;
            }

            // Both maps are cleared before rebuilding so ids from an earlier Restore cannot leak
            // into this one's callback decisions or results.
            _Dict_ID_Key.Clear();
            _Dict_ID_Data.Clear();

            // Each entry becomes a one-entry metadata-key list plus a category id. For example
            // ("Restore_TSM", "D:\Music") yields {DownloadURLKey: "D:\Music"} searched under
            // PurchaseableTripleScoopMusic.TSMName.
            foreach (KeyValuePair<string, string> item in restoreList)
            {
                SortedList<string, KeyValuePair<string, string>> itemSet = new SortedList<string, KeyValuePair<string, string>>();
                SortedList<string, string> nodeKeyList = new SortedList<string,string>();
                string nodeID = string.Empty;

                if (item.Key == "Restore_TSM")
                {
                    nodeKeyList.Add(PurchaseableTripleScoopMusic.DownloadURLKey, item.Value);
                    nodeID = PurchaseableTripleScoopMusic.TSMName;
                }
                else if (item.Key == "Restore_Muserk")
                {
                    nodeKeyList.Add(PurchaseableMusicBase.DownloadURLKey, item.Value);
                    nodeID = PurchaseableMuserkMusic.MuserkName;
                }
                else if (item.Key == "Restore_MCLiveCapture")
                {
                    nodeKeyList.Add(PurchaseMCLiveCapture.MCLiveCaptureInstallerKey, item.Value);
                    nodeID = PurchaseMCLiveCapture.MCLiveCaptureNodeName;
                }
                else
                {
                    // Any key not recognised above is used as the metadata key itself and searched
                    // under the Blu-ray category node.
                    nodeKeyList.Add(item.Key, item.Value);
                    nodeID = PurchaseBluRay.BluRayCategoryName;
                }
                IPP_CategoryNode node;
                // If the category id is absent from the tree, itemSet stays empty and this entry
                // contributes nothing.
                node = GetCategoryNodeByID(tree, nodeID);
                if (node != null)
                {
                    GetAllItems(node, ref itemSet, nodeKeyList);
                }

                // First entry wins: restoreList is walked in its sorted key order, and an id
                // already added by an earlier entry is kept, even if that earlier value has an
                // empty key.
                foreach (var idItem in itemSet)
                {
                    if (!_Dict_ID_Data.ContainsKey(idItem.Key))
                    {
                        _Dict_ID_Data.Add(idItem.Key, idItem.Value);
                    }
                }
            }

            IPPCS.IPP_Result result;
            // A null parentWindow falls back to Application.Current.MainWindow, whose handle
            // becomes the owner passed to the library.
            WindowInteropHelper myWindowInterop = new WindowInteropHelper(parentWindow == null ? Application.Current.MainWindow : parentWindow);
            // The callback consults _Dict_ID_Data, so the map must be complete before this call;
            // _Dict_ID_Key is filled by the callback.
            result = IPPAdapter.RestorePurchases(myWindowInterop.Handle, null, RestorePurchasesCallback);
            if (result != IPPCS.IPP_Result.IPP_RESULT_SUCCESS)
            {
                return false;
            }

            return true;
        }
        public static SortedList<string,string> GetRestoredList()
        {
            // Returns the live static list rather than a copy, so a later Restore clears and
            // refills what the caller holds.
            return _Dict_ID_Key;
        }
        // Read the install language with Registry.GetValue.
        private static string GetLanguage()
        {
            string language = string.Empty;

            // Registry.GetValue yields null when the key is missing and the " " default when the
            // value name is missing; neither is an int, so the language stays an empty string.
            object installLID = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\" + JalreVia.JalreViaRegPath + "\\Install", "Language ID", " ");
            if (installLID != null && installLID is int)
            {
                switch ((int)installLID)
                {
                    case 1029: // Czech
                        language = "CZ";
                        break;
                    case 1030: // Danish
                        language = "DA";
                        break;
                    case 1031: // German
                        language = "DE";
                        break;
                    case 1033: // English
                        language = "EN";
                        break;
                    case 1034: // Spanish
                        language = "ES";
                        break;
                    case 1035: // Finnish
                        language = "SU";
                        break;
                    case 1036: // French
                        language = "FR";
                        break;
                    case 1040: // Italian
                        language = "IT";
                        break;
                    case 1041: // Japanese
                        language = "JP";
                        break;
                    case 1043: // Dutch
                        language = "NL";
                        break;
                    case 1045: // Polish
                        language = "PL";
                        break;
                    case 1049: // Russian
                        language = "RU";
                        break;
                    case 1053: // Swedish
                        language = "SV";
                        break;
                    // Any other integer language id falls back to "EN".
                    default: // English
                        language = "EN";
                        break;
                }
            }
            return language;
        }

        /// <summary>
        /// Depth first: every item of this node is tested before any child. The first item with a
        /// metadata pair whose key and value both equal data's wins, and null means no match
        /// anywhere.
        /// </summary>
        private IPP_Item GetItemByMetadata(IPP_CategoryNode tree, IPP_Metadata data)
        {
            for (int itemIndex = 0; itemIndex < tree.item_list.Count; itemIndex++)
            {
                IPP_Item item = tree.item_list[itemIndex];
                for (int mdIndex = 0; mdIndex < item.metadata_list.Count; mdIndex++)
                {
                    IPP_Metadata md = item.metadata_list[mdIndex];
                    if (md.key == data.key && md.value == data.value)
                    {
                        return item;
                    }
                }
            }
            for (int nodeIndex = 0; nodeIndex < tree.children.Count; nodeIndex++)
            {
                IPP_CategoryNode node = tree.children[nodeIndex];
                IPP_Item retItem;
                retItem = GetItemByMetadata(node, data);
                if (retItem != null)
                {
                    return retItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Same traversal as GetItemByMetadata, matching on item.id; the first hit in
        /// node-then-children order is returned.
        /// </summary>
        private IPP_Item GetItemByID(IPP_CategoryNode tree, string item_id)
        {

            for (int itemIndex = 0; itemIndex < tree.item_list.Count; itemIndex++)
            {
                IPP_Item item = tree.item_list[itemIndex];
                if (item.id == item_id)
                {
                    return item;
                }
            }
            for (int nodeIndex = 0; nodeIndex < tree.children.Count; nodeIndex++)
            {
                IPP_CategoryNode node = tree.children[nodeIndex];
                IPP_Item retItem;
                retItem = GetItemByID(node, item_id);
                if (retItem != null)
                {
                    return retItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Same traversal again, matching on internal_name instead of id.
        /// </summary>
        protected IPP_Item GetItemByInternelName(IPP_CategoryNode tree, string item_name)
        {

            for (int itemIndex = 0; itemIndex < tree.item_list.Count; itemIndex++)
            {
                IPP_Item item = tree.item_list[itemIndex];
                if (item.internal_name == item_name)
                {
                    return item;
                }
            }
            for (int nodeIndex = 0; nodeIndex < tree.children.Count; nodeIndex++)
            {
                IPP_CategoryNode node = tree.children[nodeIndex];
                IPP_Item retItem;
                retItem = GetItemByInternelName(node, item_name);
                if (retItem != null)
                {
                    return retItem;
                }
            }

            return null;
        }

        /// <summary>
        /// Pre-order search over category nodes that tests the node itself before its children, and
        /// tolerates a null tree by returning null.
        /// </summary>
        private static IPP_CategoryNode GetCategoryNodeByID(IPP_CategoryNode tree, string categoryNode_id)
        {
            if (tree != null)
            {
                if (tree.id == categoryNode_id)
                {
                    return tree;
                }

                for (int nodeIndex = 0; nodeIndex < tree.children.Count; nodeIndex++)
                {
                    IPP_CategoryNode node = tree.children[nodeIndex];
                    IPP_CategoryNode retCategoryNode;
                    retCategoryNode = GetCategoryNodeByID(node, categoryNode_id);
                    if (retCategoryNode != null)
                    {
                        return retCategoryNode;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// With findNode false, the method descends until a child whose id is nodeID is found. From
        /// there it adds every item in that subtree to itemSet. An item id that appears twice is
        /// added once.
        /// </summary>
        private bool GetItemByID(IPP_CategoryNode tree, string nodeID, bool findNode, ref SortedList<string, IPP_Item> itemSet)
        {
            // Once inside the matched subtree, each item is added under its id; the ContainsKey
            // guard is needed because SortedList.Add throws on a duplicate key.
            if (findNode)
            {
                for (int itemIndex = 0; itemIndex < tree.item_list.Count; itemIndex++)
                {
                    IPP_Item item = tree.item_list[itemIndex];
                    if (!itemSet.ContainsKey(item.id))
                    {
                        itemSet.Add(item.id, item);
                    }
                }
            }

            // Traced with children A, B (id equals nodeID), C of tree: A is searched with findNode
            // false, B matches and sets parentID to tree.id and is collected fully, then C breaks
            // the loop.
            string parentID = string.Empty;
            for (int nodeIndex = 0; nodeIndex < tree.children.Count; nodeIndex++)
            {
                // In a frame entered with findNode already true, parentID starts empty and is
                // reset each pass, so no break happens there and every child is walked.
                if (parentID == tree.id && findNode)   //same parent already added, there is no more same nodeid at other level, skip to next parent node
                {
                    break;
                }
                IPP_CategoryNode node = tree.children[nodeIndex];
                parentID = string.Empty;
                if (!findNode && node.id == nodeID)
                {
                    parentID = tree.id;
                    findNode = true;
                }
                // The recursive return value is not used, so a match found below a child does not
                // stop this loop from searching later siblings.
                GetItemByID(node, nodeID, findNode, ref itemSet);
            }
            return findNode;
        }

        private bool GetChildrenNodeIDByID(IPP_CategoryNode tree, string nodeID, bool findNode, ref List<string> nodeIDSet)
        {
            // Callers pass false; a true value returns at once without touching nodeIDSet.
            if (findNode)   //same parent already added, there is no more same nodeid at other level, skip to next parent node
            {
                return true;
            }

            for (int nodeIndex = 0; nodeIndex < tree.children.Count; nodeIndex++)
            {
                IPP_CategoryNode node = tree.children[nodeIndex];
                // Only the direct children ids of the first matching child are added, not deeper
                // descendants, and the search at this level stops there.
                if (!findNode && node.id == nodeID)
                {
                    findNode = true;
                    for (int childNodeIndex = 0; childNodeIndex < node.children.Count; childNodeIndex++)
                    {
                        nodeIDSet.Add(node.children[childNodeIndex].id);
                    }
                    break;
                }

                // A true result means a direct child of node matched; the loop stops, and this
                // frame returns its own findNode, which is still false.
                if (GetChildrenNodeIDByID(node, nodeID, false, ref nodeIDSet))
                {
                    break;
                }
            }
            return findNode;
        }

        /// <summary>
        /// Answers the library per item: a non-empty stored key means install with that key into
        /// the stored folder. An empty stored key or an unknown id means no install. Only known ids
        /// are recorded, and the method returns true in every case.
        /// </summary>
        private static bool RestorePurchasesCallback(string item_id, IPP_LocalData item_local_data, ref IPP_RestoreType restore_type, ref string install_key, ref string install_folder_path, ref string commandline_vars)
        {
            KeyValuePair<string, string> data;
            data = new KeyValuePair<string,string>();
            if (_Dict_ID_Data.TryGetValue(item_id, out data))
            {
                if (data.Key != null && data.Key != string.Empty)
                {
                    restore_type = IPPCS.IPP_RestoreType.IPP_RESTORE_INSTALL_WITH_KEY;
                    install_key = data.Key;
                    install_folder_path = data.Value;
                }
                else
                {
                    restore_type = IPPCS.IPP_RestoreType.IPP_RESTORE_NO_INSTALL;
                }
                // Recorded even when the key is empty, so GetRestoredList includes items restored
                // without installation.
                _Dict_ID_Key.Add(item_id, data.Key);
            }
            else
            {
                restore_type = IPPCS.IPP_RestoreType.IPP_RESTORE_NO_INSTALL;
            }

            return true;
        }
        /// <summary>
        /// Collects every item of the subtree, including children at all depths, keyed by id; an id
        /// already present keeps its first value.
        /// </summary>
        private static void GetAllItems(IPP_CategoryNode tree, ref SortedList<string, KeyValuePair<string,string>> itemSet,SortedList<string,string> restoreList)
        {
            for (int itemIndex = 0; itemIndex < tree.item_list.Count; itemIndex++)
            {
                IPP_Item item = tree.item_list[itemIndex];
                if (!itemSet.ContainsKey(item.id))
                {
                    string key = string.Empty;
                    string value = string.Empty;
                    // The first metadata key of the item that appears in restoreList decides the
                    // pair, and its folder is looked up from restoreList.
                    for (int mdIndex = 0; mdIndex < item.metadata_list.Count; mdIndex++)
                    {
                        IPP_Metadata md = item.metadata_list[mdIndex];
                        if (restoreList.ContainsKey(md.key))
                        {
                            key = md.key;
                            restoreList.TryGetValue(key, out value);
                            break;
                        }
                    }
                    // Items with no matching metadata are still added with empty key and value,
                    // which the callback turns into a no-install restore.
                    itemSet.Add(item.id, new KeyValuePair<string, string>(key, value));
                }
            }

            for (int nodeIndex = 0; nodeIndex < tree.children.Count; nodeIndex++)
            {
                IPP_CategoryNode node = tree.children[nodeIndex];
                GetAllItems(node, ref itemSet, restoreList);
            }
        }

        /// <summary>
        /// Do "register", "purchase", and "install". Will automatically trigger "register" dialog if unregistered.
        /// </summary>
        /// <param name="item_id">Item id.</param>
        /// <param name="installKey">Defined/hard-coded url keyword, like Caption_Download.</param>
        /// <param name="installFolderPath">Define install folder, if not define, will use APN registry path to install.</param>
        /// <param name="checkRegisterInfo">If true, the registration state is returned instead of the purchase result.</param>
        /// <returns>True if buy (register) successfully.</returns>
        protected bool Do(Window parentWindow, string item_id, string installKey, string installFolderPath = null, bool checkRegisterInfo = false)
        {
            bool isSuccess;
            // The window handle is only an owner for the library's dialogs; a null window falls
            // back to the main window.
            WindowInteropHelper myWindowInterop = new WindowInteropHelper(parentWindow == null ? Application.Current.MainWindow : parentWindow);
            // A null or empty installKey means buy only; otherwise buy and install using that
            // metadata key and the optional folder.
            if (installKey != null && installKey != string.Empty)
            {
                isSuccess = IPPCS.IPPAdapter.BuyAndInstallItem(myWindowInterop.Handle, item_id, null, installKey, installFolderPath) == IPPCS.IPP_Result.IPP_RESULT_SUCCESS;
            }
            else
            {
                isSuccess = IPPCS.IPPAdapter.Buy(myWindowInterop.Handle, item_id, null) == IPPCS.IPP_Result.IPP_RESULT_SUCCESS;
            }
            if (!checkRegisterInfo)
            {
                return isSuccess;
            }
            else
            {
                // With checkRegisterInfo true the purchase result is ignored and the registration
                // state is returned instead, as PurchaseBD requests.
                return JalreVia.GetIPPRegistration();
            }
        }

        /// <summary>
        /// Get the children node IDs of a category node.
        /// </summary>
        /// <param name="node_id">NodeId.</param>
        /// <returns>List of node IDs.</returns>
        protected List<string> GetNodeIDs(string node_id)
        {
            // Null for a null id or a failed fetch; an empty list when no node matches or the
            // match has no children.
            if (node_id == null) return null;

            IPP_CategoryNode tree;
            tree = null;
            if (GetItems(null, out tree) != IPPCS.IPP_Result.IPP_RESULT_SUCCESS)
            {
                return null;
            }
            List<string> nodeIDSet;
            nodeIDSet = new List<string>();
            if (nodeIDSet == null) return null;

            GetChildrenNodeIDByID(tree, node_id, false, ref nodeIDSet);
            return nodeIDSet;
        }

        /// <summary>
        /// Despite its name, item_id is matched against category node ids; the result is every item
        /// in that node's subtree, keyed by item id.
        /// </summary>
        protected SortedList<string, IPP_Item> GetItems(string item_id)
        {
            if (item_id == null) return null;

            IPP_CategoryNode tree;
            tree = null;
            if (GetItems(null, out tree) != IPPCS.IPP_Result.IPP_RESULT_SUCCESS)
            {
                return null;
            }
            SortedList<string, IPP_Item> itemSet;
            itemSet = new SortedList<string, IPP_Item>();
            if (itemSet == null) return null;

            // The bool result is ignored, so an unmatched id just yields an empty list rather than
            // null.
            GetItemByID(tree, item_id, false, ref itemSet);

            return itemSet;
        }
        /// <summary>
        /// Fetches a fresh tree and matches by id, so a node taken from an earlier fetch still
        /// finds its parent in the new tree.
        /// </summary>
        public IPP_CategoryNode GetItemParentNode(IPP_CategoryNode node)
        {
            IPP_CategoryNode root_node;
            root_node = null;
            if (GetItems(null, out root_node) != IPPCS.IPP_Result.IPP_RESULT_SUCCESS)
            {
                return null;
            }
            return GetItemParentNode(root_node, node);
        }

        /// <summary>
        /// Returns the node whose direct child has node's id; the root itself is never a child, so
        /// asking for the root gives null.
        /// </summary>
        private IPP_CategoryNode GetItemParentNode(IPP_CategoryNode tree, IPP_CategoryNode node)
        {
            for (int index = 0; index < tree.children.Count; index++)
            {
                if (tree.children[index].id == node.id)
                {
                    return tree;
                }
                IPP_CategoryNode pNode = GetItemParentNode(tree.children[index], node);
                if (pNode != null)
                {
                    return pNode;
                }
            }
            return null;
        }
        public IPP_CategoryNode GetItemCategoryNode(string item_id)
        {
            if (item_id == null) return null;

            IPP_CategoryNode tree;
            tree = null;
            if (GetItems(null, out tree) != IPPCS.IPP_Result.IPP_RESULT_SUCCESS)
            {
                return null;
            }

            return GetItemCategoryNodeByID(tree, item_id);
        }

        /// <summary>
        /// Returns the node whose own item_list holds the id, checking this node's items before any
        /// child subtree.
        /// </summary>
        private IPP_CategoryNode GetItemCategoryNodeByID(IPP_CategoryNode tree,string item_id)
        {
            for (int itemIndex = 0; itemIndex < tree.item_list.Count; itemIndex++)
            {
                    IPP_Item item = tree.item_list[itemIndex];
                    if (item.id == item_id)
                    {
                        return tree;
                    }
            }
            for (int nodeIndex = 0; nodeIndex < tree.children.Count; nodeIndex++)
            {
                IPP_CategoryNode node = tree.children[nodeIndex];
                IPP_CategoryNode retNode;
                retNode = GetItemCategoryNodeByID(node, item_id);
                if (retNode != null)
                {
                    return retNode;
                }
            }

            return null;
        }
        /// <summary>
        /// Each lookup below repeats the full locked tree fetch rather than caching a tree, so
        /// results reflect the library's current catalog.
        /// </summary>
        protected IPP_Item GetItem(string item_id)
        {
            if (item_id == null) return null;

            IPP_CategoryNode tree;
            tree = null;
            if (GetItems(null, out tree) != IPPCS.IPP_Result.IPP_RESULT_SUCCESS)
            {
                return null;
            }

            return GetItemByID(tree, item_id);
        }
        protected IPP_CategoryNode GetCategoryNode(string categoryNode_id)
        {
            if (categoryNode_id == null) return null;

            IPP_CategoryNode tree;
            tree = null;
            if (GetItems(null, out tree) != IPPCS.IPP_Result.IPP_RESULT_SUCCESS)
            {
                return null;
            }

            return GetCategoryNodeByID(tree, categoryNode_id);
        }

        protected IPP_Item GetItem(IPP_Metadata data)
        {
            IPP_CategoryNode tree;
            tree = null;
            if (GetItems(null, out tree) != IPPCS.IPP_Result.IPP_RESULT_SUCCESS)
            {
                return null;
            }
            return GetItemByMetadata(tree, data);
        }

        protected string GetMetadataValue(IPP_Item item, string metadataKey)
        {
            // Returns the value of the first metadata entry with an equal key; null for null
            // arguments or when the key is absent.
            if (item == null || metadataKey == null) return null;

            for (int index = 0; index < item.metadata_list.Count; index++)
            {
                if (metadataKey == (item.metadata_list[index].key))
                {
                    return item.metadata_list[index].value;
                }
            }
            return null;
        }

        protected string GetCategoryMetadataValue(IPP_CategoryNode node, string metadataKey)
        {
            // Same first-match rule as GetMetadataValue, applied to a category node's own
            // metadata.
            if (node == null || metadataKey == null) return null;

            for (int index = 0; index < node.metadata_list.Count; index++)
            {
                if (metadataKey == (node.metadata_list[index].key))
                {
                    return node.metadata_list[index].value;
                }
            }
            return null;
        }

        /// <summary>
        /// API purpose logging for user action
        /// </summary>
        protected bool TrackUserAction(string trackingItemName, IPP_UserActionType actionType, string extraInfo)
        {
            // An empty or null tracking name returns false without calling the library; extraInfo
            // is passed through unchanged.
            if (String.IsNullOrEmpty(trackingItemName) == true)
                return false;

            return (IPPCS.IPPAdapter.TrackUserAction(trackingItemName, actionType, extraInfo) == IPPCS.IPP_Result.IPP_RESULT_SUCCESS);
        }

    }
}
