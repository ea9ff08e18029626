using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Commands;


namespace MacroNavigator {
	/// <summary>
	/// A custom edit command to override the "complete word" action.
	/// </summary>
	public class IntelliPromptCompleteWordCommand : EditCommand {
		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <param name="context">The context.</param>
		public override void Execute(EditCommandContext context) {
			// The current language completes the word at the caret.
			context.SyntaxEditor.Document.Language.IntelliPromptCompleteWord(context.SyntaxEditor);
		}
	}
}
