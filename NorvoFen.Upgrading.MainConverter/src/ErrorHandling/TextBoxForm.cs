/*
 * Shows a text read-only in a resizable dialog; Ctrl+A selects all, and Ctrl+C copies the
 * selection or, when nothing is selected, the whole text. The text is kept from construction and
 * put into the editor only when the control is created. Window state is restored from the
 * application lifetime storage on load, with an optional zoom suggestion, and saved back there on
 * closing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.WinForms.Common;
using Ralvenor.VoyagerLibrary.WinForms.Persistance;
using NorvoFen.Upgrading.MainConverter.App;
using SolsaRel.Skinning.CustomForm;

namespace NorvoFen.Upgrading.MainConverter.ErrorHandling
{
  public partial class TextBoxForm : DevExpressXtraFormBase
  {
    private readonly string _text;
    private readonly int _zoomPercentage;

    /// <summary>
    /// A zoomPercentage of 0 or less means no zoom suggestion; Consolas replaces the designer font
    /// only when it is installed.
    /// </summary>
    public TextBoxForm(string text, string title = null, int zoomPercentage = 0)
    {
      InitializeComponent();
      _text = text;
      _zoomPercentage = zoomPercentage;
      if (!DesignMode && isFontInstalled("Consolas"))
      {
        textTextBox.Properties.Appearance.Font = new Font("Consolas", 10F);
      }
      if (!string.IsNullOrEmpty(title))
      {
        Text = title;
      }
    }

    protected override void OnCreateControl()
    {
      base.OnCreateControl();
      textTextBox.Text = _text;
    }

    protected override bool ProcessDialogKey(Keys keyData)
    {
      // Handled at form level before the editor sees the key, so this form's copy decides what
      // goes to the clipboard.
      if (keyData == (Keys.C | Keys.Control))
      {
        copyToClipboard();
        return true;
      }
      return base.ProcessDialogKey(keyData);
    }

    private void copyToClipboard()
    {
      using (new WaitCursor(this))
      {
        Clipboard.SetText(string.IsNullOrEmpty(textTextBox.SelectedText)
          ? textTextBox.Text : textTextBox.SelectedText);
      }
    }

    private static bool isFontInstalled(string fontName)
    {
      using (var testFont = new Font(fontName, 8))
      {
        // GDI+ substitutes another family for an unknown name, so a matching name means the font
        // is present.
        return 0 == string.Compare(fontName, testFont.Name,
            StringComparison.InvariantCultureIgnoreCase);
      }
    }

    private void TextBoxForm_Load(object sender, EventArgs e)
    {
      if (!DesignMode)
      {
        // With a zoom, the window ratio is not kept; both branches then center on the parent after
        // restoring.
        if (_zoomPercentage > 0)
        {
          WinFormsPersistanceHelper.RestoreState(MainHost.Instance.ApplicationLifetimeStorage, this, new RestoreInformation
          {
            SuggestZoomPercent = _zoomPercentage,
            RespectWindowRatio = false
          });
          CenterToParent();
        }
        else
        {
          WinFormsPersistanceHelper.RestoreState(MainHost.Instance.ApplicationLifetimeStorage, this);
          CenterToParent();
        }
      }
    }

    private void TextBoxForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      WinFormsPersistanceHelper.SaveState(MainHost.Instance.ApplicationLifetimeStorage, this);
    }

    private void textBox1_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Control && e.KeyCode == Keys.A)
      {
        textTextBox.SelectAll();
      }
    }

    private void textBox1_TextChanged(object sender, EventArgs e)
    {
      PerformUpdateUI();
    }
  }
}
