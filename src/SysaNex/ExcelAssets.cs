using System;
using System.Collections.Generic;
using Unity.Jobs;
using UnityEngine;

namespace SysaNex
{
    
    [Serializable]  
    public struct SpreadsheetCellStyle
    {
        public Color BackgroundColor;
        public Color FontColor;
        public ExcelTextStyle TextStyle;
        public float FontSize;

        public bool OverridesColor => BackgroundColor != Color.clear;
    }
    
    // Basic SO with the Excel spreadsheets in it, each constains grid data with cell text 
    public class ExcelAsset : ScriptableObject
    {
        public static event Action OnAnyExcelAssetImported;
        public static Action<ExcelAsset> OnExcelAssetImported
        {
            get => null;
            set { }
        }
        
        // Gets the names of all stored spreadsheets
        public string[] GetAllNames()
        {
            return m_SpreadsheetNames.ToArray();
        }

        public int SpreadsheetCount => m_Spreadsheets.Count;

        // Gets the name of a stored spreadsheet by its index
        public string GetSpreadsheetName(int index)
        {
            return m_SpreadsheetNames[index];
        }

        // Gets a spreadsheet index by its name
        public int GetSpreadsheetIndex(string name)
        {
            return m_SpreadsheetNames.IndexOf(name);
        }
        
        // Gets a stored spreadsheet data by its index
        public Spreadsheet this[int index] => m_Spreadsheets[index];

        public Spreadsheet this[string name]
        {
            get
            {
                int i = m_SpreadsheetNames.IndexOf(name);
                if (i < 0) return null;
                return m_Spreadsheets[i];
            }
        }

        // Determines if a spreadsheet given its name exists. Case Sensitive
        public bool Contains(string spreadsheetName)
        {
            return m_SpreadsheetNames.IndexOf(spreadsheetName) >= 0;
        }

        public DateTime TimeImported => default;

        [SerializeField]
        private ExcelElement[] m_Elements;

        private Dictionary<string, ExcelElement> elementMap = new (2048, StringComparer.OrdinalIgnoreCase);

        [SerializeField]
        private List<string> m_SpreadsheetNames = new List<string>(1);


        [SerializeField]
        private List<Spreadsheet> m_Spreadsheets = new List<Spreadsheet>(1);

        public void PrepareMap()
        {
            elementMap.Clear();
            for (int i = 0; i < m_Elements.Length; i++)
            {
                ExcelElement item = m_Elements[i];
                elementMap[item.id] = item;
            }
        }

        public ExcelElement FindElement(string id)
        {
            return elementMap.GetValueOrDefault(id);
        }
    }
    
}

namespace SysaNex
{
    [Serializable]
    public class Spreadsheet : ScriptableObject
    {
        [SerializeField]
        int XSize, YSize;

        [SerializeField]
        string[] TextData;

        [SerializeField]
        int[] StyleIdData;

        [SerializeField]
        SpreadsheetCellStyle[] Styles;

        [SerializeField]
        public List<ExcelElement> Elements = new List<ExcelElement>();

        public int Columns => XSize;
        
        public int Rows => YSize;


        public void SetData(CellData[,] array, SpreadsheetCellStyle[] styles)
        {
            XSize = array.GetLength(0);
            YSize = array.GetLength(1);
            int i = 0;

            TextData = new string[XSize * YSize];
            StyleIdData = new int[XSize * YSize];

            for (int y = 0; y < array.GetLength(1); y++)
            {
                for (int x = 0; x < array.GetLength(0); x++)
                {
                    TextData[i] = array[x, y].Text;
                    StyleIdData[i] = array[x, y].StyleID;
                    ++i;
                }
            }

            Styles = styles;
        }
        
        public int FindColumnIndex(string filter, int row = 0)
        {
            for (int x = 0; x < Columns; x++)
            {
                if (string.Equals(this[x, row], filter, StringComparison.OrdinalIgnoreCase)) 
                    return x;
            }

            return -1;
        }

        public int FindColumnIndex(string startsWith, string filter, int row = 0)
        {
            for (int x = 0; x < Columns; x++)
            {
                string text = this[x, row];
                if (text.StartsWith(startsWith))
                {
                    var ss = text.AsSpan();
                    var filterLength = startsWith.Length;
                    var remaining = ss.Slice(filterLength, ss.Length - filterLength);
                    if (remaining.Equals(filter, StringComparison.Ordinal))
                        return x;
                }
            }
            return -1;
        }

        // Convoluted way of storing and retrieving data to make it more compact
        // Each spreadsheet contains a TextData field with a list of strings with the cell text
        // Each spreadsheet contains a StyleID field whith a list of ints pointing to the SpreadsheetCellStyle assigned to that cell 

        // Gets a cell value by its column index (x) and its row index (y)
        public string this[int column, int row]
        {
            get
            {
                CheckBounds(row, column);

                int cellIndex = column + row * XSize;
                return TextData[cellIndex];
            }

        }

        public SpreadsheetCellStyle GetSyle(int column, int row)
        {
            CheckBounds(row, column);

            int cellIndex = column + row * XSize;
            return Styles[StyleIdData[cellIndex]];
        }

        public int FindRowIndex(string filter, int column = 0)
        {
            for (int y = 0; y < Rows; y++)
            {
                if (this[column, y] == filter)
                    return y;
            }
            return -1;
        }

        // Iterates cells in column skipping empty cells
        public IEnumerable<(string value,int rowIndex)> FilteredElementsInColumn(int index, string ignoreChar = "#")
        {
            int y = 0;
            
            while (y < Rows)
            {
                string cell = this[index, y];
        
                if (!string.IsNullOrEmpty(cell) && !cell.StartsWith(ignoreChar))
                {
                    yield return (cell, y);
                }

                y++;
            }
        }
        
        private void CheckBounds(int row, int column)
        {
#if UNITY_EDITOR
            if (column >= XSize || row >= YSize) Debug.LogAssertion($"{this.name}: Index is out of bounds");
#endif
        }


    }
}
