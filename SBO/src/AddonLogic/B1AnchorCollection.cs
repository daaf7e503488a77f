/*
 * Records where each form item sits and how big it is relative to the form's size, then moves and
 * stretches the items when the form is resized. Add takes a snapshot of an item's bounds along
 * with two form sizes: the parent's _width/_height fields and the parent's Width/Height at that
 * moment. Resize recomputes every recorded item from its snapshot and the form's current
 * Width/Height, writing the results through the parent's Items collection. Both methods lock the
 * same list, so adding and resizing never run at the same time. In Hebrew the Left and Right
 * anchors swap roles.
 */
using System;
using System.Collections.Generic;
using SBO.UI.FormItems;

namespace SBO.AddonLogic
{
    /// <summary>
    /// Connects sets of coordinates representing the items in a form with a specific form size.
    /// This can then be used to properly reposition the items when the form changes size.
    /// </summary>
    public class B1AnchorCollection
    {
        /// <summary>
        /// Supplies the reference sizes (_width/_height and the current Width/Height) and the Items
        /// collection that Resize writes to.
        /// </summary>
        private readonly ModuleFormAdapterEx _parent;
        /// <summary>
        /// Holds one entry per Add call; entries for the same item are not merged, so Resize
        /// applies each one in turn and the last one wins.
        /// </summary>
        private readonly List<B1AnchorItem> _resizeItems;

        public B1AnchorCollection(ModuleFormAdapterEx parent)
        {
            _parent = parent;
            _resizeItems = new List<B1AnchorItem>();
        }

        /// <summary>
        /// Add an item with specific stylings to the collection.
        /// Note that this can only be used once the form and the items has been resized once.
        /// </summary>
        public void Add(B1Item item, B1AnchorStyles styles)
        {
            // An item with no anchor style is never recorded, so Resize leaves it where it is.
            if (styles == B1AnchorStyles.None)
            {
                return;
            }
            lock (_resizeItems)
            {
                // The item's bounds as they are now are stored as its Original values;
                // _width/_height become OriginalForm*; the form's current Width/Height become
                // FormWidthDuringAdd/FormHeightDuringAdd.
                _resizeItems.Add(new B1AnchorItem(item.UniqueID, styles,
                                                  item.Left, item.Top,
                                                  item.Width, item.Height,
                                                  _parent._width, _parent._height,
                                                  _parent.Width, _parent.Height));
            }
        }

        private bool FlagSet(B1AnchorStyles styles, B1AnchorStyles flag)
        {
            // A bitwise test: true when any bit of flag is also set in styles.
            return (styles & flag) != 0;
        }

        /// <summary>
        /// Resizes the items in the collection appropriately to the current size of the form.
        /// </summary>
        public void Resize()
        {
            lock (_resizeItems)
            {
                // The Hebrew UI is mirrored, so the Left style controls the right edge and the
                // Right style controls the left edge (see the swapped tests below).
                var rightLeftSwitched = Addon.CurrentRunningLanguage == SAPbouiCOM.BoLanguages.ln_Hebrew;

                var height = _parent.Height;
                var width = _parent.Width;

                foreach (var resizeItem in _resizeItems)
                {
                    var item = _parent.Items[resizeItem.Uid];

                    // These deltas are measured from the original form size, not from the size the
                    // form had at Add time.
                    var deltaWidth = width - resizeItem.OriginalFormWidth;
                    var deltaHeight = height - resizeItem.OriginalFormHeight;

                    var anchorRight = FlagSet(resizeItem.Styles, rightLeftSwitched ? B1AnchorStyles.Left : B1AnchorStyles.Right);
                    var anchorTop = FlagSet(resizeItem.Styles, B1AnchorStyles.Top);
                    var anchorLeft = FlagSet(resizeItem.Styles, rightLeftSwitched ? B1AnchorStyles.Right : B1AnchorStyles.Left);
                    var anchorBottom = FlagSet(resizeItem.Styles, B1AnchorStyles.Bottom);

                    // How much the form had already grown between its original size and the Add
                    // call. Example: original width 600, width during Add 800, so this is 200.
                    var designedDeltaWidth = resizeItem.FormWidthDuringAdd - resizeItem.OriginalFormWidth;
                    var designedDeltaHeight = resizeItem.FormHeightDuringAdd - resizeItem.OriginalFormHeight;

                    int left = resizeItem.OriginalItemLeft;
                    int top = resizeItem.OriginalItemTop;
                    int itemWidth = resizeItem.OriginalItemWidth;
                    int itemHeight = resizeItem.OriginalItemHeight;

                    //Setting the width of items with changable width
                    switch (item.Type)
                    {
                        case SAPbouiCOM.BoFormItemTypes.it_MATRIX:
                        case SAPbouiCOM.BoFormItemTypes.it_GRID:
                        case SAPbouiCOM.BoFormItemTypes.it_RECTANGLE:
                            // Brings the recorded size back to what it would be at the original
                            // form size. Example: width 500 recorded at form width 800, original
                            // 600, so 500 - 200 = 300.
                            itemWidth = resizeItem.OriginalItemWidth - designedDeltaWidth;
                            itemHeight = resizeItem.OriginalItemHeight - designedDeltaHeight;

                            // An item stretched on both sides gets its width set further down
                            // instead, as itemWidth + deltaWidth.
                            if (!anchorRight || !anchorLeft)
                            {
                                item.Width = itemWidth;
                            }
                            if (!anchorTop || !anchorBottom)
                            {
                                item.Height = itemHeight;
                            }
                            break;
                    }

                    //Setting the position of the items:
                    //Setting left
                    if (anchorLeft)
                    {
                        // In Hebrew the recorded left is reduced by the designed growth
                        // (FormWidthDuringAdd - OriginalFormWidth). Otherwise the recorded left is
                        // kept.
                        item.Left = rightLeftSwitched ? (left - resizeItem.FormWidthDuringAdd + resizeItem.OriginalFormWidth) : left;
                    }
                    else
                    {
                        // Not anchored left means the item keeps the distance to the right edge
                        // that it had when added; an item brought back to design width above
                        // moves by the width it lost.
                        item.Left = left + width - resizeItem.FormWidthDuringAdd + (resizeItem.OriginalItemWidth - itemWidth);
                    }

                    //Setting top
                    if (anchorTop)
                    {
                        // An item anchored at the top keeps the top it had when it was added.
                        item.Top = top;
                    }
                    else
                    {
                        switch (item.Type)
                        {
                            case SAPbouiCOM.BoFormItemTypes.it_MATRIX:
                            case SAPbouiCOM.BoFormItemTypes.it_GRID:
                            case SAPbouiCOM.BoFormItemTypes.it_RECTANGLE:
                                // Moved by the growth from the original height. Example: top 300,
                                // original height 400, current height 500, so the new top is 400.
                                item.Top = resizeItem.OriginalItemTop + deltaHeight;
                                break;
                            default:
                                // Keeps the gap to the bottom that the item had at Add time.
                                // Example: form height 500 at Add, top 450, gap 50; at height 700
                                // the top becomes 650.
                                var distanceFromBottom = resizeItem.FormHeightDuringAdd - top;
                                item.Top = height - distanceFromBottom;
                                break;
                        }
                    }

                    //Setting width for items that can do that
                    if (anchorRight && anchorLeft)
                    {
                        // Stretches by the growth from the original width. Example for a matrix:
                        // 300 + (900 - 600) = 600, which equals the recorded 500 plus the 100 the
                        // form grew after Add.
                        item.Width = itemWidth + deltaWidth;
                    }

                    // Follows the same rule as the width: itemHeight plus the growth from the
                    // original form height.
                    if (anchorBottom && anchorTop)
                    {
                        item.Height = itemHeight + deltaHeight;
                    }
                }
            }
        }

        /// <summary>
        /// A snapshot that never changes after Add creates it; Resize only reads it.
        /// </summary>
        internal class B1AnchorItem
        {
            public string Uid { get; private set; }
            public B1AnchorStyles Styles { get; private set; }
            public int OriginalItemLeft { get; private set; }
            public int OriginalItemTop { get; private set; }
            public int OriginalItemWidth { get; private set; }
            public int OriginalItemHeight { get; private set; }
            /// <summary>
            /// Taken from the parent's _width/_height fields.
            /// </summary>
            public int OriginalFormWidth { get; private set; }
            public int OriginalFormHeight { get; private set; }
            /// <summary>
            /// Taken from the parent's Width/Height at the moment Add ran.
            /// </summary>
            public int FormWidthDuringAdd { get; private set; }
            public int FormHeightDuringAdd { get; private set; }

            internal B1AnchorItem(string uid, B1AnchorStyles styles,
                                  int originalItemLeft, int originalItemTop, int originalItemWidth, int originalItemHeight,
                                  int originalFormWidth, int originalFormHeight,
                                  int formWidthDuringAdd, int formHeightDuringAdd)
            {
                Uid = uid;
                Styles = styles;
                OriginalItemLeft = originalItemLeft;
                OriginalItemTop = originalItemTop;
                OriginalItemWidth = originalItemWidth;
                OriginalItemHeight = originalItemHeight;
                OriginalFormWidth = originalFormWidth;
                OriginalFormHeight = originalFormHeight;
                FormWidthDuringAdd = formWidthDuringAdd;
                FormHeightDuringAdd = formHeightDuringAdd;
            }
        }
    }
}
