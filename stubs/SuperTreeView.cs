// Stand-in for the SuperTreeView asset-store package, which no registry serves: a small working
// tree of rows, written from this project's calls. Prefabs are engine assets, so whoever builds the
// scene fills Prefabs with the functions that create each prefab's row.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SuperTreeView
{
    public enum CustomEvent
    {
        ItemClicked,
        ItemStartReorder,
        ItemEndReorder,
        AddItemClicked,
        AddItemListClicked,
        EditItemClicked
    }

    public class TreeList : MonoBehaviour
    {
        public readonly List<TreeViewItem> Items = new List<TreeViewItem>();
        public TreeViewItem ParentTreeItem;
        internal TreeView view;

        public int ItemCount => Items.Count;

        public TreeViewItem AppendItem(string prefabName) => InsertItem(ItemCount, prefabName);

        public TreeViewItem InsertItem(int index, string prefabName)
        {
            TreeViewItem item = view.Prefabs[prefabName]();
            item.ItemId = ++view.lastItemId;
            item.ParentTreeList = this;
            GameObject childObject = new GameObject();
            childObject.transform.parent = item.transform;
            item.ChildTree = childObject.AddComponent<TreeList>();
            item.ChildTree.ParentTreeItem = item;
            item.ChildTree.view = view;
            Items.Insert(index, item);
            view.OnTreeListAddOneItem(this);
            return item;
        }

        public void DeleteItem(TreeViewItem item)
        {
            Items.Remove(item);
            view.OnTreeListDeleteOneItem(this);
        }

        public void ReorderItem(TreeViewItem item, int index)
        {
            Items.Remove(item);
            Items.Insert(index, item);
        }

        // Collapses every row of this list and of the lists below it.
        public void CollapseAllItem(bool animate)
        {
            foreach (TreeViewItem item in Items)
            {
                if (item.IsExpand)
                {
                    item.DoExpandOrCollapse();
                }
                item.ChildTree.CollapseAllItem(animate);
            }
        }

        public void Clear()
        {
            while (ItemCount > 0)
            {
                DeleteItem(Items[0]);
            }
        }

        // Searches every level below this list too.
        public TreeViewItem GetTreeItemById(int id)
        {
            foreach (TreeViewItem item in Items)
            {
                TreeViewItem found = item.ItemId == id ? item : item.ChildTree.GetTreeItemById(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    public class TreeView : TreeList
    {
        public readonly Dictionary<string, Func<TreeViewItem>> Prefabs = new Dictionary<string, Func<TreeViewItem>>();
        public Action<TreeList> OnTreeListAddOneItem;
        public Action<TreeList> OnTreeListDeleteOneItem;
        public Action<TreeViewItem> OnItemExpandBegin;
        public Action<TreeViewItem> OnItemCollapseBegin;
        public Action<TreeViewItem, CustomEvent, object> OnItemCustomEvent;
        internal int lastItemId;

        public void InitView() => view = this;
    }

    public class TreeViewItem : MonoBehaviour
    {
        public int ItemId;
        public TreeList ParentTreeList;
        public TreeList ChildTree;
        public bool IsExpand = true;

        public int ItemIndex => ParentTreeList.Items.IndexOf(this);

        public void RaiseCustomEvent(CustomEvent customEvent, object param) => ParentTreeList.view.OnItemCustomEvent(this, customEvent, param);

        public void DoExpandOrCollapse()
        {
            IsExpand = !IsExpand;
            (IsExpand ? ParentTreeList.view.OnItemExpandBegin : ParentTreeList.view.OnItemCollapseBegin)(this);
        }
    }
}
