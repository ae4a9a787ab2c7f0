/*
 * A scene item component that can be hovered, highlighted, examined and saved. Its name and
 * description come from localisation tags, which fall back to Item_Id unless override tags are set
 * in the mutable data that save and load carry. Examine lines are read lazily from a
 * BoxWithStrings on the same object under the ExamineStringBox key. Hovering registers the item
 * with InterfaceManager and tints its material, and exit or disable clears it. Equality compares
 * Item_Id rather than references.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;

namespace LostInBardo
{
    public class BaseItem : Saveable
    {
        private BaseItemMutableData _mutableData = new BaseItemMutableData();
	
        public const string DefaultExamineStringBox = "SaySomethingAboutItem";

        private string _examineStringBox = DefaultExamineStringBox;

        public string ExamineStringBox
        {
            get { return _examineStringBox; }
            set
            {
                // Unchanged keys skip the reload, so repeated assignments cost no component
                // lookup.
                if (value == _examineStringBox)
                {
                    return;
                }
                _examineStringBox = value;
                LoadExamineStrings();
            }
        }

        public bool Item_Interactive_Take;
        public bool Item_Interactive_Enter;

        public DoorCursorType DoorCursorType;

        public Color ContourColor = new Color(0.0f, 0.8f, 1f, 1f);
        protected Color _defaultContourColor = new Color(1f, 1f, 1f, 0.0f);

        public virtual string ItemName
        {
            get { return Localisation.GetString(ItemNameTag, false); }
        }
	    
        public string Item_Id;
        public string ItemNameTag
        {
            // The null-coalescing check only falls back on null, so an empty override tag is used
            // as it stands.
            get { return _mutableData.NameOverrideTag ?? Item_Id; }
        }

        public string ItemNameOverrideTag
        {
            get { return _mutableData.NameOverrideTag; }
            set { _mutableData.NameOverrideTag = value; }
        }
	    
        [Tooltip("Не используй это!")][SerializeField]
        string Item_description_Override = null;
        public virtual string ItemDescription
        {
            get
            {
                // A non-empty serialized override is returned raw, bypassing localisation;
                // otherwise the text is looked up by ItemDescriptionTag.
                return string.IsNullOrEmpty(Item_description_Override)
                    ? Localisation.GetString(ItemDescriptionTag, false)
                    : Item_description_Override;
            }
        }

        public string ItemDescriptionTag
        {
            // For example, Item_Id "Key" with no override gives the tag "Key_Description".
            get { return _mutableData.DescriptionOverrideTag ?? MakeDescriptionTag(Item_Id); }
        }

        public string ItemDescriptionOverrideTag
        {
            get { return _mutableData.DescriptionOverrideTag; }
            set { _mutableData.DescriptionOverrideTag = value; }
        }

        public static string MakeDescriptionTag(string itemId)
        {
            return itemId + "_Description";
        }

        private IEnumerable<string> _examineStrings;

        [UsedImplicitly]
        void Awake()
        {
            // Replaces the instance made by the field initializer with a new empty one.
            _mutableData = new BaseItemMutableData();
        }

        private void LoadExamineStrings()
        {
            BoxWithStrings boxWithStrings = GetComponent<BoxWithStrings>();
            if (boxWithStrings != null)
            {
                _examineStrings = boxWithStrings.GetAllKeys(ExamineStringBox);
            }
            else
            {
                // With no BoxWithStrings, an empty array makes CanExamine return false instead of
                // leaving the field null.
                _examineStrings = new string[0];
            }
        }

        public virtual bool CanExamine()
        {
            // The first call loads and caches the keys; they are only read again when
            // ExamineStringBox changes.
            if (_examineStrings == null)
            {
                LoadExamineStrings();
            }
            return _examineStrings.Any();
        }

        protected virtual void OnMouseOver()
        {
            // While the interface is busy, hovering neither registers the item nor highlights it.
            if (InterfaceManager.Instance.IsBusy)
            {
                return;
            }
            InterfaceManager.Instance.MouseOverItem = this;
	        HighlightToggle(true);
        }

        void OnMouseExit()
        {
            HighlightToggle(false);
            // Only clears the hover slot if this item still holds it, so an item that took over
            // the slot keeps it.
            if (InterfaceManager.Instance.MouseOverItem == this)
            {
                InterfaceManager.Instance.MouseOverItem = null;
            }
        }

        public virtual void Examine()
        {
            if (CanExamine())
            {
                TextBubbleManager.Instance.ShowMainCharacterPhrase(_examineStrings.ToArray(), 0.0f, true);
            }
        }

        [UsedImplicitly]
        protected virtual void OnEnable()
        {
            // Every enable starts the item unhighlighted.
            HighlightToggle(false);
        }

        [UsedImplicitly]
        protected virtual void OnDisable()
        {
            if (InterfaceManager.Instance.MouseOverItem == this)
            {
                InterfaceManager.Instance.MouseOverItem = null;
            }
        }

        private void HighlightToggle(bool on)
        {
            // Tinting only happens when a SpriteRenderer is present; the default colour has zero
            // alpha.
            if (gameObject.GetComponent<SpriteRenderer>() != null)
            {
                Renderer renderer = gameObject.GetComponent<Renderer>();
                Color targetColor = on ? ContourColor : _defaultContourColor;
                renderer.material.SetColor("_Color", targetColor);
            }
        }

        public static bool operator ==(BaseItem a, BaseItem b)
        {
            // Also covers both sides being null.
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            // Casting to object avoids calling this operator again.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }
            // Two distinct items with the same Item_Id compare equal.
            return a.Item_Id == b.Item_Id;
        }

        public static bool operator !=(BaseItem a, BaseItem b)
        {
            return !(a == b);
        }

	    public override SaveValues OnSave()
	    {
		    // The save entry is keyed by the object's name.
		    var result = new SaveValues(base.name);
			_mutableData.OnSave(result);
		    return result;
	    }

	    public override void OnLoad(SaveValues values)
	    {
		    // Loading goes through the same path as OnLoadItem.
		    OnLoadItem(values);
	    }

	    public virtual BaseSaveValues OnSaveItem()
	    {
		    var values = new BaseSaveValues();
		    // Returns null when the mutable data reports nothing to save.
		    return _mutableData.OnSave(values) ? values : null;
	    }

	    public virtual void OnLoadItem(BaseSaveValues values)
	    {
			// Starts from a fresh instance before applying the loaded values.
			_mutableData = new BaseItemMutableData();
		    _mutableData.OnLoad(values);
	    }
    }
}
