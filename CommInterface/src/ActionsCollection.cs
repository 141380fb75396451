using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace CommInterface
{
    /// <summary>
    /// Action list for the action menu.
    /// </summary>
    public partial class ActionsCollection : CollectionBase
    {
        public void Add(ActionItem action)
        {
            this.List.Add(action);
        }
        /// <summary>
        /// The new item's fields stay at ActionItem defaults, so the caller should set Name before
        /// using Find.
        /// </summary>
        public ActionItem Add()
        {
            ActionItem action = new ActionItem();
            this.Add(action);
            return action;
        }
        /// <summary>
        /// Add an action to the list.
        /// </summary>
        /// <param name="Name">Key name of the action.</param>
        /// <param name="Caption">Text shown in the menu.</param>
        /// <param name="StartsGroup">If true, a horizontal line is added at the beginnig of this item.</param>
        public ActionItem Add(string Name, string Caption, bool StartsGroup)
        {
            // With no click handler, the item does nothing when clicked until a handler is
            // attached.
            return Add(Name, Caption, StartsGroup, null);
        }
        public ActionItem Add(string Name, string Caption, EventOnAction OnClick)
        {
            return Add(Name, Caption, false, OnClick);
        }
        public ActionItem Add(string Name, string Caption, bool StartsGroup, EventOnAction OnClick)
        {
            ActionItem action = new ActionItem();
            Add(action);
            action.Name = Name;
            action.Caption = Caption;
            action.StartsGroup = StartsGroup;
            action.OnAction += OnClick;
            return action;
        }
        public ActionItem Add(string Name, string Caption, bool StartsGroup, System.Drawing.Image image, EventOnAction OnClick)
        {
            ActionItem action = new ActionItem();
            Add(action);
            action.Name = Name;
            action.Caption = Caption;
            action.StartsGroup = StartsGroup;
            action.ItemImage = image;
            action.OnAction += OnClick;
            return action;
        }

        /// <summary>
        /// Remove an action from the list.
        /// </summary>
        /// <param name="action">ActionItem to remove.</param>
        public void Remove(ActionItem action)
        {
            this.List.Remove(action);
        }

        /// <summary>
        /// Finds a action in the list by the key name.
        /// </summary>
        /// <param name="name">The key name.</param>
        /// <returns>The found action. Can be null.</returns>
        public ActionItem Find(string name)
        {

            ActionItem Item = null;
            // If no key matches, or the list is empty, the loop ends without a match and the
            // method returns null.
            foreach (ActionItem action in this.List)
            {
                // Every item needs a non-null Name before Find runs, including items made by the
                // parameterless Add. The ordinal, case-sensitive match returns the first item in
                // list order, so with duplicate keys the later ones are never found.
                if (action.Name.Equals(name))
                {
                    Item = action;
                    break;
                }
            }
            return Item;
        }

        /// <summary>
        /// Event to signal that the actions should be updated (evaluate visiblity and enabled status).
        /// </summary>
        public event EventOnUpdate OnUpdate;

        /// <summary>
        /// Raises the update event.
        /// </summary>
        public void DoUpdate()
        {
            // With no subscribers, the call does nothing.
            if (OnUpdate != null)
                OnUpdate(this);
        }

        /// <summary>
        /// Returns true, if Update event is handled.
        /// </summary>
        /// <returns>True if the OnUpdate event is set.</returns>
        public bool HasUpdateHandle()
        {
            return !(OnUpdate == null);
        }

    }
}
