/*
 * Sets autocomplete options on the inner mask box of text and combo box editors, and makes a text
 * editor show its null-value prompt as real red text while it has focus.
 * MakeFocusedNullValuePrompt creates a FocusedNullValuePromptMaker that is only referenced by the
 * event handlers it subscribes on the editor. Enter fills an empty editor with the prompt,
 * EditValueChanging decides whether the prompt stays or is cleared, and Leave removes a prompt
 * that is still shown. The shared _inside flag stops the changing handler from reacting to the
 * text changes the maker makes itself.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace NorvoFen.RuntimeGui.ExtendedControls
{
   public static class DevExpressHelper
   {
      public static void MakeAutoComplete(TextEdit textEdit, AutoCompleteMode autoCompleteMode, AutoCompleteSource autoCompleteSource)
      {
         TextBoxMaskBox mask = textEdit.MaskBox;
         mask.AutoCompleteSource = autoCompleteSource;
         mask.AutoCompleteMode = autoCompleteMode;
      }

      public static void MakeAutoComplete(ComboBoxEdit comboBoxEdit, AutoCompleteMode autoCompleteMode, AutoCompleteSource autoCompleteSource)
      {
         TextBoxMaskBox mask = comboBoxEdit.MaskBox;
         mask.AutoCompleteSource = autoCompleteSource;
         mask.AutoCompleteMode = autoCompleteMode;
      }

      public static void MakeFocusedNullValuePrompt(TextEdit textEdit)
      {
// ReSharper disable once ObjectCreationAsStatement
new FocusedNullValuePromptMaker(textEdit);
      }

      class FocusedNullValuePromptMaker
      {
         readonly TextEdit _textEdit;
         /// <summary>
         /// True while the maker itself is setting Text, so the nested EditValueChanging it raises
         /// is ignored instead of recursing.
         /// </summary>
         bool _inside;

         public FocusedNullValuePromptMaker(TextEdit textEdit)
         {
            _textEdit = textEdit;
            // Subscribing to the editor's events is what keeps this object alive once the
            // constructor returns.
            make();
         }

         private void make()
         {
            _textEdit.EditValueChanging += textEditEditValueChanging;
            _textEdit.EditValueChanged += textEditEditValueChanged;
            _textEdit.Enter += textEditEnter;
            _textEdit.Leave += textEditLeave;
         }

         private void textEditEditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
         {
            if (!_inside)
            {
               _inside = true;
               if (!string.IsNullOrEmpty(_textEdit.Properties.NullValuePrompt))
               {
                  // When the new value is still the prompt, it stays shown in red; otherwise a
                  // shown prompt is cleared and the normal colour restored.
                  if (Equals(e.NewValue, _textEdit.Properties.NullValuePrompt))
                  {
                     turnOn();
                  }
                  else
                  {
                     // The user has typed over a shown prompt, so the prompt text is removed; the
                     // nested change event this raises is skipped because _inside is set.
                     if (_textEdit.Text == _textEdit.Properties.NullValuePrompt)
                        _textEdit.Text = null;
                     turnOff();
                  }
               }
               _inside = false;
            }
         }

         private void textEditEditValueChanged(object sender, System.EventArgs e)
         {
         }

         private void textEditLeave(object sender, System.EventArgs e)
         {
            // Clears a prompt still shown on leaving, so the prompt never remains as the editor's
            // value.
            if (!string.IsNullOrEmpty(_textEdit.Properties.NullValuePrompt) && _textEdit.Text == _textEdit.Properties.NullValuePrompt)
            {
               _inside = true;
               _textEdit.Text = null;
               _inside = false;
            }
            turnOff();
         }

         private void textEditEnter(object sender, System.EventArgs e)
         {
            // The prompt is only inserted when the editor is empty and a prompt is configured; an
            // editor that already has text is left alone.
            if (string.IsNullOrEmpty(_textEdit.Text) && !string.IsNullOrEmpty(_textEdit.Properties.NullValuePrompt))
            {
               _inside = true;
               _textEdit.Text = _textEdit.Properties.NullValuePrompt;
               turnOn();
               _textEdit.Reset();
               _inside = false;
            }
         }

         private void turnOn()
         {
            _textEdit.Properties.Appearance.ForeColor = Color.Red;
            _textEdit.Properties.Appearance.Options.UseForeColor = true;
            _textEdit.Text = _textEdit.Properties.NullValuePrompt;
         }

         private void turnOff()
         {
            // An empty colour together with UseForeColor false hands the text colour back to the
            // editor's normal appearance.
            _textEdit.Properties.Appearance.ForeColor = Color.Empty;
            _textEdit.Properties.Appearance.Options.UseForeColor = false;
         }
      }
   }
}
