/*
 * Mirrors a two-level XML element (groups, each holding items) into a SuperTreeView tree and keeps
 * the XML in step as rows are added, deleted or reordered. BuildTree stores the root element and
 * config list, picks the config index, clears the tree and adds one row per group element and per
 * item element inside it. The "+" rows create new XML elements and matching rows. Tree events come
 * back through callbacks wired once in Prepare, which Start and BuildTree both call. Selection is
 * held as an item id and resolved through the tree on demand.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using UnityEngine.EventSystems;
using SuperTreeView;

public class ChildTree : MonoBehaviour
{

    public SuperTreeView.TreeView mTreeView;

    private XmlNode xmlNode;
    private List<GameItemConfig> _gameItemsConfig;
    private int _gameItemConfigIndex;
    public Main main;

    /// <summary>
    /// Id of the selected row; 0 or less means nothing is selected.
    /// </summary>
    private int mCurSelectedItemId = 0;
    private int mNewItemCount = 0;

    /// <summary>
    /// Resolves the stored id through the tree each time; if the row no longer exists the id is
    /// reset to 0, so a deleted row never stays selected.
    /// </summary>
    private TreeViewItem CurSelectedItem
    {
        get
        {
            if (mCurSelectedItemId <= 0)
            {
                return null;
            }

            TreeViewItem item = mTreeView.GetTreeItemById(mCurSelectedItemId);
            if (item == null)
            {
                mCurSelectedItemId = 0;
                return null;
            }
            else
            {
                return item;
            }
        }
    }

    void Start()
    {
        Prepare();
    }

    public void BuildTree(XmlElement node, List<GameItemConfig> gameItemsConfig, int gameItemConfigIndex)
    {
        xmlNode = node;
        _gameItemsConfig = gameItemsConfig;
        _gameItemConfigIndex = gameItemConfigIndex;
        // typeIndex is the config whose name equals the node's "type" attribute, or
        // _gameItemConfigIndex when none does. It supplies the limits and flags used for rows.
        // _gameItemConfigIndex supplies the element names, the default titles and the group button.
        typeIndex = GetConfigIdByName(GetAttributeValue(node, "type"));
        // No config is named after the node's type, so the caller's index is used for both roles.
        if (typeIndex < 0)
        {
            typeIndex = _gameItemConfigIndex;
        }

        Prepare();
        mTreeView.Clear();

        mCurSelectedItemId = 0;

        TreeViewItem treeGroupItem;

        // With canDeleteGroups the group "+" row is appended first, and each group is inserted at
        // ItemCount - 1 so that row stays last: with [+] the first group goes to index 0, giving
        // [g1, +], and the next goes to index 1.
        int indexShift = 0;
        if (gameItemsConfig[_gameItemConfigIndex].canDeleteGroups)
        {
            AddGroupButton();
            indexShift = -1;
        }

        // Each child node is cast to XmlElement, so the root and group children must all be
        // elements; a text or comment node would throw InvalidCastException.
        foreach (XmlElement groupNode in xmlNode.ChildNodes)
        {
            treeGroupItem = AddGroup(GetAttributeValue(groupNode, "title"), groupNode, indexShift);

            foreach (XmlElement itemNode in groupNode.ChildNodes)
            {
                // Item rows go into the group's child list, which AddGroup has already given its
                // add-list row.
                AddGroupItem(GetAttributeValue(itemNode, "title"), GetAttributeValue(itemNode, "type"), treeGroupItem.ChildTree, itemNode);
            }
        }
        mTreeView.CollapseAllItem(false);
    }

    void AddNewGroupItem(string type, TreeList parentItem)
    {
        // parentItem is a group's child list; the group row's TreeItem sits on its transform
        // parent and holds the group's XML element.
        XmlElement parentGroupXml = parentItem.transform.parent.GetComponent<TreeItem>().xmlNode;

        // A limit of 0 or less means unlimited; with a limit of 4 and four children already
        // present, nothing is created and only a message is printed.
        if (_gameItemsConfig[typeIndex].maxItemsInGroup > 0
            && parentGroupXml.ChildNodes.Count >= _gameItemsConfig[typeIndex].maxItemsInGroup)
        {
            print("Šioje grupėje gali būti ne daugiau negu " + _gameItemsConfig[typeIndex].maxItemsInGroup + " elementų");
            return;
        }

        // The element name and default title come from the caller's config, while the limits came
        // from typeIndex. The element is appended last in XML, matching the row's place just
        // before the add-list row.
        XmlElement itemNode = xmlNode.OwnerDocument.CreateElement(_gameItemsConfig[_gameItemConfigIndex].xmlElementItemName);
        string childItemName = StringsDictionaryLoader.Instance.GetString("ui", _gameItemsConfig[_gameItemConfigIndex].defaultItemName);
        itemNode.SetAttribute("title", childItemName);
        parentGroupXml.AppendChild(itemNode);

        AddGroupItem(childItemName, type, parentItem, itemNode);
    }

    TreeViewItem AddGroupItem(string title, string type, TreeList parentItem, XmlElement itemNode)
    {
        // Inserting at ItemCount - 1 keeps the add-list row last: [a, b, +] with count 3 inserts
        // at 2, giving [a, b, new, +].
        TreeViewItem item = parentItem.InsertItem(parentItem.ItemCount - 1, "ItemPrefab1");
        TreeItem itemComponent = item.GetComponent<TreeItem>();
        itemComponent.SetItemInfo(title, type, ItemType.Item);
        itemComponent.xmlNode = itemNode;
        itemComponent.editable = true;
        itemComponent.deleteable = true;
        itemComponent.SetEditButton(false);
        itemComponent.maxTitleLength = _gameItemsConfig[typeIndex].maxAnswerChars;

        if (_gameItemsConfig[typeIndex].toggleCorrectAnswer)
        {
            print(itemNode.OuterXml);
            print(GetAttributeValue(itemNode, "correct"));
            // Only the exact string "True" turns the toggle on; "true", a missing attribute or any
            // other value leaves it off.
            itemComponent.toggle.isOn = GetAttributeValue(itemNode, "correct") == "True";
            itemComponent.SetTypeLabel(StringsDictionaryLoader.Instance.GetString("ui", "Correct answer"));
        }

        itemComponent.SetToggleVisible(_gameItemsConfig[typeIndex].toggleCorrectAnswer);
        return item;
    }

    void AddNewGroup()
    {
        XmlElement node = xmlNode.OwnerDocument.CreateElement(_gameItemsConfig[_gameItemConfigIndex].xmlElementGroupName);

        string groupName = StringsDictionaryLoader.Instance.GetString("ui", _gameItemsConfig[_gameItemConfigIndex].defaultGroupName);
        node.SetAttribute("title", groupName);
        xmlNode.AppendChild(node);

        // -1 places the new group just before the group "+" row, the same slot BuildTree uses.
        AddGroup(groupName, node, -1);
    }

    TreeViewItem AddGroup(string title, XmlElement xmlGroupNode, int indexShift = 0)
    {
        TreeViewItem item = mTreeView.InsertItem(mTreeView.ItemCount + indexShift, "ItemPrefab1");
        TreeItem itemComponent = item.GetComponent<TreeItem>();
        itemComponent.SetItemInfo(title, "", ItemType.Group);
        // Group titles are limited by maxQuestionChars, item titles by maxAnswerChars.
        itemComponent.maxTitleLength = _gameItemsConfig[typeIndex].maxQuestionChars;
        itemComponent.SetEditButton(false);
        itemComponent.editable = _gameItemsConfig[typeIndex].canEditGroups;
        itemComponent.deleteable = _gameItemsConfig[typeIndex].canDeleteGroups;
        itemComponent.xmlNode = xmlGroupNode;

        itemComponent.SetToggleVisible(false);

        AddGroupMenu(item);
        return item;
    }

    public void AddGroupMenu(TreeViewItem item)
    {
        // This add-list row must stay last in the group's list, because AddGroupItem inserts every
        // item before it.
        TreeViewItem addListItem = item.ChildTree.AppendItem("ItemPrefabAddList");
        print(addListItem);
        TreeItem itemComponent = addListItem.GetComponent<TreeItem>();
        itemComponent.SetItemInfo("", "", ItemType.AddBtnList);
        itemComponent.ClearListButtons();
        itemComponent.AddListButton("               +               ");
    }
    private void AddGroupButton()
    {
        TreeViewItem addButtonItem = mTreeView.AppendItem("ItemPrefabAddOne");
        TreeItem itemComponent = addButtonItem.GetComponent<TreeItem>();
        itemComponent.SetItemInfo("+", "", ItemType.AddBtn);
    }

    /// <summary>
    /// Deletes the selected row and its XML element, but only when the row is deletable and is also
    /// the EventSystem's selected object, so once focus moves to another object, such as an input
    /// field, nothing is deleted.
    /// </summary>
    public void OnDeleteBtnClicked()
    {
        TreeViewItem item = CurSelectedItem;

        if (item == null)
        {
            Debug.Log("Please Select a Item First");
            return;
        }

        TreeItem itemComponent = item.GetComponent<TreeItem>();
        if (itemComponent.deleteable == false)
        {
            return;
        }

        if (EventSystem.current.currentSelectedGameObject == item.gameObject)
        {
            // The XML element is removed before the row, while the component still holds its node.
            DeleteElement(itemComponent.xmlNode);
            item.ParentTreeList.DeleteItem(item);
        }

    }

    // Xml funcs //
    private void MoveElementToIndex(XmlElement itemToMove, int newIndex)
    {
        XmlNode parentNode = itemToMove.ParentNode;
        if (itemToMove == null || newIndex < 0 || newIndex >= parentNode.ChildNodes.Count)
        {
            return;
        }

        // After removal the parent has one child fewer, so an index equal to the new count means
        // append: with three children, moving the first to 2 leaves two, and 2 >= 2 appends it
        // last.
        parentNode.RemoveChild(itemToMove);
        if (newIndex >= parentNode.ChildNodes.Count)
        {
            parentNode.AppendChild(itemToMove);
        }
        else
        {
            parentNode.InsertBefore(itemToMove, parentNode.ChildNodes[newIndex]);
        }
    }

    void DeleteElement(XmlElement itemToDelete)
    {
        itemToDelete.ParentNode.RemoveChild(itemToDelete);
    }

    //=== callbacks begin===//
    void OnItemExpandBegin(TreeViewItem item)
    {
        TreeItem boundItem = item.GetComponent<TreeItem>();
        boundItem.SetExpandStatus(true);
    }

    void OnItemCollapseBegin(TreeViewItem item)
    {
        TreeItem boundItem = item.GetComponent<TreeItem>();
        boundItem.SetExpandStatus(false);
    }

    /// <summary>
    /// Once a list has children, its parent row shows the expand button and matches its icon to the
    /// current expand state.
    /// </summary>
    void OnTreeListAddOneItem(TreeList treeList)
    {
        TreeViewItem parentItem = treeList.ParentTreeItem;

        if (treeList.ItemCount > 0 && parentItem != null)
        {
            TreeItem boundItem = parentItem.GetComponent<TreeItem>();
            boundItem.SetExpandBtnVisible(true);
            boundItem.SetExpandStatus(parentItem.IsExpand);
        }
    }

    void OnTreeListDeleteOneItem(TreeList treeList)
    {
        TreeViewItem parentItem = treeList.ParentTreeItem;

        if (treeList.ItemCount == 0 && parentItem != null)
        {
            parentItem.GetComponent<TreeItem>().SetExpandBtnVisible(false);
        }
    }

    void OnItemCustomEvent(TreeViewItem item, CustomEvent customEvent, object param)
    {
        switch (customEvent)
        {
            case CustomEvent.ItemClicked:
                {
                    TreeItem itemComponent = item.GetComponent<TreeItem>();
                    // Clicking the row already selected does nothing; otherwise the previous row
                    // is deselected before the new one is marked.
                    if (mCurSelectedItemId > 0)
                    {
                        if (item.ItemId == mCurSelectedItemId)
                        {
                            return;
                        }

                        TreeViewItem preSelectItem = mTreeView.GetTreeItemById(mCurSelectedItemId);
                        if (preSelectItem != null)
                        {
                            preSelectItem.GetComponent<TreeItem>().IsSelected = false;
                        }
                        mCurSelectedItemId = 0;
                    }

                    itemComponent.IsSelected = true;
                    mCurSelectedItemId = item.ItemId;
                    print(item.ItemIndex);
                }
                break;
            case CustomEvent.ItemStartReorder:
                {
                    // Sibling rows are collapsed before dragging starts.
                    item.ParentTreeList.CollapseAllItem(false);
                }
                break;
            case CustomEvent.ItemEndReorder:
                {
                    DragControllerPositionChangeData data = (DragControllerPositionChangeData)param;
                    // The same index is applied to the XML sibling list; this relies on the add
                    // rows staying after every data row, so a row's tree index equals its
                    // element's position among its siblings.
                    item.ParentTreeList.ReorderItem(item, data.indexTo);

                    TreeItem itemComponent = item.GetComponent<TreeItem>();
                    MoveElementToIndex(itemComponent.xmlNode, data.indexTo);
                }
                break;
            case CustomEvent.AddItemClicked:
                {
                    AddNewGroup();
                }
                break;
            case CustomEvent.AddItemListClicked:
                {
                    // item.ParentTreeList is the group's child list that holds the clicked
                    // add-list row.
                    AddNewGroupItem("", item.ParentTreeList);
                }
                break;
            case CustomEvent.EditItemClicked:
                print("Edit item");
                main.EditGame();
                break;
            default:
                break;
        }
    }
    //=== callbacks end===//

    string GetConfigNameById(int id)
    {
        return _gameItemsConfig[id].name;
    }

    /// <summary>
    /// Linear search returning the first config with a matching name, or -1 when none matches.
    /// </summary>
    int GetConfigIdByName(string name)
    {
        for (int i = 0; i < _gameItemsConfig.Count; i++)
        {
            if (_gameItemsConfig[i].name == name)
            {
                return i;
            }
        }
        return -1;
    }

    void Update()
    {
        // Clearing active stops the Delete key from removing rows.
        if (active)
        {
            if (Input.GetKeyDown(KeyCode.Delete))
            {
                OnDeleteBtnClicked();
            }
        }
    }
    public bool active = true;

    bool prepared = false;
    /// <summary>
    /// The flag makes this run once whether Start or BuildTree calls it first, so callbacks are
    /// assigned and InitView runs a single time.
    /// </summary>
    void Prepare()
    {
        if (prepared)
        {
            return;
        }
        prepared = true;

        mTreeView.OnTreeListAddOneItem = OnTreeListAddOneItem;
        mTreeView.OnTreeListDeleteOneItem = OnTreeListDeleteOneItem;
        mTreeView.OnItemExpandBegin = OnItemExpandBegin;
        mTreeView.OnItemCollapseBegin = OnItemCollapseBegin;
        mTreeView.OnItemCustomEvent = OnItemCustomEvent;

        mTreeView.InitView();
    }

    /// <summary>
    /// A missing attribute and an empty one both give "", so callers cannot tell them apart.
    /// </summary>
    public string GetAttributeValue(XmlElement element, string attributeName)
    {
        return element.HasAttribute(attributeName) ? element.GetAttribute(attributeName) : "";
    }

    /// <summary>
    /// Stays 0 until BuildTree sets it from the node's type attribute.
    /// </summary>
    int typeIndex = 0;
}
