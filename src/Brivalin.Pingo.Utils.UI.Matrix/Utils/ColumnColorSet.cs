/*
 * Colours status cells in several blotter grids by their text. The constructor fixes a module
 * name, ChangeCellStyle uses it to pick the one status column to colour, and SetColor maps known
 * status strings to fixed HTML hex foreground colours. Both methods take GridView RowCellStyle
 * event arguments, so ChangeCellStyle fits a handler for that event.
 */
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Drawing;

namespace Brivalin.Pingo.Utils.UI.Matrix.Utils
{
    public class ColumnColorSet
    {
        private String moduleName = "";
        public ColumnColorSet(String moduleName) {
            this.moduleName = moduleName;
        }

        /// <summary>
        /// Leaves the cell untouched for null arguments, a null value, or any text outside the
        /// listed statuses; matching is exact and case-sensitive on ToString().
        /// </summary>
        private void SetColor(DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e)
        {
            if (e == null || e.CellValue == null)
            {
                return;
            }
            // "Valid" is tested in its own if; it cannot equal any later string, so the else-if
            // chain below falls through without overwriting its colour.
            if (e.CellValue.ToString() == "Valid")
            {
                e.Appearance.ForeColor = ColorTranslator.FromHtml("#009258");
            }
            if (e.CellValue.ToString() == "Confirmed")
            {
                e.Appearance.ForeColor = ColorTranslator.FromHtml("#01C2C3");
            }
            else if (e.CellValue.ToString() == "Verified")
            {
                // "Verified" and "Pending" share the same colour value.
                e.Appearance.ForeColor = ColorTranslator.FromHtml("#F8982E");
            }
            else if (e.CellValue.ToString() == "Expiry")
            {
                e.Appearance.ForeColor = ColorTranslator.FromHtml("#C12020");
            }
            else if (e.CellValue.ToString() == "Exercised")
            {
                e.Appearance.ForeColor = ColorTranslator.FromHtml("#107DE5");
            }
            else if (e.CellValue.ToString() == "Pending")
            {
                e.Appearance.ForeColor = ColorTranslator.FromHtml("#F8982E");
            }
            else if (e.CellValue.ToString() == "Cancelled")
            {
                e.Appearance.ForeColor = ColorTranslator.FromHtml("#858F99");
            }
            else if(e.CellValue.ToString() == "Rejected")
            {
                e.Appearance.ForeColor = ColorTranslator.FromHtml("#ff8140");
            }
            else if (e.CellValue.ToString() == "Forecasted")
            {
                e.Appearance.ForeColor = ColorTranslator.FromHtml("#00fffc");
            }
            else if (e.CellValue.ToString() == "Available")
            {
                e.Appearance.ForeColor = ColorTranslator.FromHtml("#0aa6ce");
            }
            else if (e.CellValue.ToString() == "In Progress")
            {
                e.Appearance.ForeColor = ColorTranslator.FromHtml("#d013ff");
            }
        }


        public void ChangeCellStyle(RowCellStyleEventArgs e) {
            // Unknown module names, and columns other than the listed field, leave the appearance
            // unchanged; ExpectedFlowEventBlotter and TradeEventBlotter both colour STATUS.
            switch (moduleName) {
                case "DealBlotter":
                    if (e.Column.FieldName == "TRADESTATUS_NEW") SetColor(e);
                    break;
                case "ExpectedFlowEventBlotter":
                    if (e.Column.FieldName == "STATUS") SetColor(e);
                    break;
                case "TradeEventBlotter":
                    if (e.Column.FieldName == "STATUS") SetColor(e);
                    break;
                case "ExpectedFlowBlotter":
                    if (e.Column.FieldName == "AUDITSTATE") SetColor(e);
                    break;
            }
        }
    }
}
