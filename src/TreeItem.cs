/*
 * One tree row, which holds the XML element it edits and shows its title, type label, expand sign,
 * toggle and list-button labels. It turns widget input into custom events raised through the
 * TreeViewItem on the same object. Title edits and toggle changes write straight into the
 * element's title and correct attributes.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using SuperTreeView;

public enum ItemType
{
    Item,
    Group,
    AddBtn,
    AddBtnList
}

public class DragControllerPositionChangeData
{
    public int indexTo;
}

// The row component of every tree prefab. The prefab sets its widgets and its widgets call the
// handlers below.
public class TreeItem : MonoBehaviour
{
    public InputField titleField;
    public Text typeText;
    public Text expandText;
    public Toggle toggle;
    public GameObject editButton;
    public GameObject selectedImage;
    /// <summary>
    /// Holds labels only: OnListButtonClicked passes the index of the clicked label as the event
    /// parameter.
    /// </summary>
    public readonly List<string> listButtons = new List<string>();

    public XmlElement xmlNode;
    public bool editable;
    public bool deleteable;
    public int maxTitleLength;

    private string title;
    private ItemType itemType;

    private TreeViewItem Row => GetComponent<TreeViewItem>();

    public bool IsSelected
    {
        get { return selectedImage.activeSelf; }
        set { selectedImage.SetActive(value); }
    }

    /// <summary>
    /// Hides every optional widget and unselects the row, so callers must show the toggle, expand
    /// sign or edit button after this call, not before it.
    /// </summary>
    public void SetItemInfo(string title, string type, ItemType itemType)
    {
        this.title = titleField.text = title;
        typeText.text = type;
        this.itemType = itemType;
        SetToggleVisible(false);
        SetExpandBtnVisible(false);
        SetEditButton(false);
        IsSelected = false;
    }

    public void SetTypeLabel(string label)
    {
        typeText.text = label;
    }

    public void SetToggleVisible(bool visible)
    {
        toggle.gameObject.SetActive(visible);
    }

    public void SetEditButton(bool visible)
    {
        editButton.SetActive(visible);
    }

    public void SetExpandBtnVisible(bool visible)
    {
        expandText.gameObject.SetActive(visible);
    }

    public void SetExpandStatus(bool expanded)
    {
        expandText.text = expanded ? "-" : "+";
    }

    public void ClearListButtons()
    {
        listButtons.Clear();
    }

    public void AddListButton(string label)
    {
        listButtons.Add(label);
    }

    //=== widget handlers ===//
    public void OnItemClicked()
    {
        // An add-button row raises AddItemClicked, and every other row type raises ItemClicked.
        Row.RaiseCustomEvent(itemType == ItemType.AddBtn ? CustomEvent.AddItemClicked : CustomEvent.ItemClicked, null);
    }

    public void OnListButtonClicked(int index)
    {
        Row.RaiseCustomEvent(CustomEvent.AddItemListClicked, index);
    }

    public void OnEditClicked()
    {
        Row.RaiseCustomEvent(CustomEvent.EditItemClicked, null);
    }

    public void OnExpandClicked()
    {
        Row.DoExpandOrCollapse();
    }

    public void OnTitleEndEdit()
    {
        // A row that is not editable puts the field back to the last kept title. With
        // maxTitleLength 100, a 101-character entry is cut to 100 characters before it is written;
        // a limit of 0 or less means no cut.
        if (editable)
        {
            string text = titleField.text;
            title = maxTitleLength > 0 && text.Length > maxTitleLength ? text.Substring(0, maxTitleLength) : text;
            xmlNode.SetAttribute("title", title);
        }
        titleField.text = title;
    }

    public void OnToggleChanged()
    {
        // bool.ToString gives "True" or "False", which the tests read back.
        xmlNode.SetAttribute("correct", toggle.isOn.ToString());
    }

    // The add-button rows hold no element: they are not dragged, and nothing is dropped past them.
    public void OnBeginDrag()
    {
        if (xmlNode != null)
        {
            Row.RaiseCustomEvent(CustomEvent.ItemStartReorder, null);
        }
    }

    public void OnEndDrag(int index)
    {
        if (xmlNode == null)
        {
            return;
        }
        // last ends as the highest index among sibling rows that hold an element; the dragged row
        // counts, so last is at least 0. With two question rows and one add row, last is 1, so a
        // drop at 9 is clamped to 1.
        int last = -1;
        foreach (TreeViewItem sibling in Row.ParentTreeList.Items)
        {
            if (sibling.GetComponent<TreeItem>().xmlNode != null)
            {
                last++;
            }
        }
        DragControllerPositionChangeData data = new DragControllerPositionChangeData();
        data.indexTo = System.Math.Clamp(index, 0, last);
        Row.RaiseCustomEvent(CustomEvent.ItemEndReorder, data);
    }
}
