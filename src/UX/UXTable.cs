/*
 * Fills a grid of labels from the DataTable passed to Set. The grid is rebuilt only when the
 * table's row or column count differs from the current grid; otherwise Set just rewrites the text
 * of the existing labels. Set takes ownership of the table and disposes it after a successful
 * fill. createTableTimes counts the rebuilds, and Get always returns null.
 */
using System;
using System.Data;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UIElements;

namespace ElvaTro.UX
{
    public class UXTable : UXElement<VisualElement>,IProvider<DataTable>
    {
        public int createTableTimes;
        public DataTable Get()
        {
            return default;
        }
        public async void Set(DataTable t)
        {
            try
            {
                // A cancellation ends the method quietly through the OperationCanceledException
                // check below. Any other error is logged and not rethrown, because an async void
                // method has no caller that could observe it.
                await UniTask.SwitchToMainThread(cancellationToken);
                // labelTable starts at 0 by 0, so the first non-empty table always builds the
                // grid. A 3x4 table that follows another 3x4 table only updates text.
                if (labelTable.GetLength(0) != t.Rows.Count || labelTable.GetLength(1) != t.Columns.Count)
                {
                    CreateTable(t);
                }
                // ReSharper disable once AccessToDisposedClosure
                t.Rows.Count.ForEach((row =>
                {
                    // ReSharper disable once AccessToDisposedClosure
                    t.Columns.Count.ForEach((col =>
                    {
                        // Empty DataTable cells hold DBNull, whose ToString is an empty string.
                        var txt = t.Rows[row][col]?.ToString();
                        labelTable[row, col].text = txt;
                    }));
                }));
                t.Dispose();
            }
            catch (Exception e)
            {
                if(e is OperationCanceledException) return;
                Debug.LogException(e);
            }
        }
        /// <summary>
        /// Indexed as [row, column], and replaced as a whole by CreateTable.
        /// </summary>
        private Label[,] labelTable = new Label[0,0];
        private void CreateTable(DataTable t)
        {

            var width = visualElement.layout.width / t.Columns.Count;
            var rowCounter = 0;
            var colCounter = 0;
            // Old rows are removed before new ones are added, so the labels in labelTable are
            // always the ones on screen.
            visualElement.Clear();
            visualElement.style.flexDirection = FlexDirection.Column;
            labelTable = new Label[t.Rows.Count, t.Columns.Count];
            foreach (DataRow row in t.Rows)
            {
                var newRow = new VisualElement();
                newRow.style.flexDirection = FlexDirection.Row;
                SetUpStyle(newRow.style);
                // Reset for each row, so colCounter always runs from 0 to the column count.
                colCounter = 0;
                foreach (DataColumn column in t.Columns)
                {
                    // Labels get their text here, and Set's loop then writes the same values
                    // again.
                    var text = row[column]?.ToString();
                    var element = new Label(text);
                    SetUpStyle(element.style);
                    newRow.Add(element);
                    labelTable[rowCounter, colCounter] = element;
                    colCounter++;
                }

                rowCounter++;
                visualElement.Add(newRow);
            }

            createTableTimes++;
        }

        /// <summary>
        /// Zeroes margins and padding, so rows and labels sit flush with no gaps.
        /// </summary>
        private void SetUpStyle(IStyle style)
        {
            style.marginTop = 0;
            style.marginLeft = 0;
            style.marginRight = 0;
            style.marginBottom = 0;
            style.paddingTop = 0;
            style.paddingLeft = 0;
            style.paddingRight = 0;
            style.paddingBottom = 0;
        }
    }
}
