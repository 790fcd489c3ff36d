/*
 * Builds a grid of labels from a JSON array of arrays held in Json, and rebuilds it each time Json
 * is assigned. Each inner array is one row, and the longest row sets the column count. The element
 * holds one child container per column, laid out side by side in a row. Parse and shape errors are
 * swallowed unless allowWarnings is set, in which case they are rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine.UIElements;

namespace ElvaTro.UX
{
    public class JsonBasedTable : VisualElement
    {
        public new class UxmlFactory : UxmlFactory<JsonBasedTable, UxmlTraits> { }

        public new class UxmlTraits : VisualElement.UxmlTraits
        {
            readonly UxmlStringAttributeDescription m_JsonAttribute = new()
            {
                name = "Json"
            };

            readonly UxmlBoolAttributeDescription m_allowWarningsAttribute = new()
            {
                name = "allowWarnings", defaultValue = false
            };

            public override void Init(VisualElement ve, IUxmlAttributes bag, CreationContext cc)
            {
                base.Init(ve, bag, cc);
                var jsonBasedTable = (JsonBasedTable)ve;

                // Json is assigned before AllowWarning, so the first rebuild from UXML runs with
                // AllowWarning still at its prior value.
                jsonBasedTable.Json = m_JsonAttribute.GetValueFromBag(bag, cc);
                jsonBasedTable.AllowWarning = m_allowWarningsAttribute.GetValueFromBag(bag, cc);
            }
        }

        readonly List<VisualElement> instanceColumns = new();

        private string _json;

        public string Json
        {
            get => _json;
            set
            {
                _json = value;
                ApplyJson();
            }
        }

        public bool AllowWarning { get; set; }

        void ApplyJson()
        {
            try
            {
                // Clearing comes before parsing, so a Json value that fails leaves only what was
                // built before the failure.
                Clear();
                style.flexDirection = FlexDirection.Row;
                style.justifyContent = Justify.FlexStart;

                instanceColumns.Clear();
                if (string.IsNullOrEmpty(Json))
                    return;
                var data = JArray.Parse(Json);
                // For example, [[1,2,3],[4]] gives three columns and two rows. An empty outer
                // array makes Max throw, and the catch below handles it.
                var columnCount = data.Max(x => x.Count());
                var rowCount = data.Count;
                for (var i = 0; i < columnCount; i++)
                {
                    var column = this.Create<VisualElement>();
                    column.name = $"{nameof(VisualElement)}-{i}";
                    instanceColumns.Add(column);
                }

                for (var row = 0; row < rowCount; row++)
                {
                    // A row that is not a JSON array makes cells null, and the access below then
                    // throws into the catch.
                    var cells = data[row] as JArray;
                    for (var col = 0; col < columnCount; col++)
                    {
                        var column = instanceColumns[col];
                        // Short rows get a bare placeholder element, so every column holds one
                        // child per row. In the example, row two gives column one a label and
                        // columns two and three placeholders.
                        if (col >= cells.Count)
                        {
                            column.Create<VisualElement>();
                            continue;
                        }

                        // A JSON string shows without its quotes, while a nested array or object
                        // shows as JSON text.
                        column.Create<Label>().text = cells[col].ToString();
                    }
                }
            }
            catch (Exception)
            {
                // With AllowWarning false, any failure returns silently and keeps the columns
                // built so far.
                if (AllowWarning)
                    throw;
                return;
            }
        }
    }
}
