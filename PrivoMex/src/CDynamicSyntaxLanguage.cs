using System;

namespace PrivoMex
{
    /// <summary>
    /// Macro language for the SyntaxEditor that adds outlining for braces and multi-line comments,
    /// a fixed line comment delimiter and keyword completion with function descriptions.
    /// </summary>
    public class CDynamicSyntaxLanguage : ActiproSoftware.SyntaxEditor.Addons.Dynamic.DynamicOutliningSyntaxLanguage
    {
        public CDynamicSyntaxLanguage() : base()
        {
        }

        public CDynamicSyntaxLanguage(string key, bool secure) : base(key, secure)
        {
        }

        /// <summary>
        /// Gets the node action for the specified token.
        /// </summary>
        /// <param name="tokenStream">TokenStream containing the token to check.</param>
        /// <param name="outliningKey">The outlining key to set.</param>
        /// <param name="tokenAction">An OutliningNodeAction value that will be set to indicate the node action.</param>
        public override void GetTokenOutliningAction(ActiproSoftware.SyntaxEditor.TokenStream tokenStream, ref string outliningKey, ref ActiproSoftware.SyntaxEditor.OutliningNodeAction tokenAction)
        {
            // Get the token's key (partial name)
            string key = tokenStream.Peek().Key;
            // Only tokens whose key matches the cases below change outlining; all others leave
            // outliningKey and tokenAction as passed in.
            switch (key)
            {
                // Check for block start / end punctuators
                case "OpenCurlyBraceToken":
                    outliningKey = "CodeBlock";
                    tokenAction = ActiproSoftware.SyntaxEditor.OutliningNodeAction.Start;
                    break;
                case "CloseCurlyBraceToken":
                    outliningKey = "CodeBlock";
                    tokenAction = ActiproSoftware.SyntaxEditor.OutliningNodeAction.End;
                    break;

                // Check for a multi-line comment.  Create a unique outlining key, since multi-line
                // comments should not be able to accept descendant nodes.
                case "MultiLineCommentStartToken":
                    outliningKey = "MultiLineComment";
                    tokenAction = ActiproSoftware.SyntaxEditor.OutliningNodeAction.Start;
                    break;
                case "MultiLineCommentEndToken":
                    outliningKey = "MultiLineComment";
                    tokenAction = ActiproSoftware.SyntaxEditor.OutliningNodeAction.End;
                    break;

                // Else request no outlining change for the token
                default:
                    break;
            }
        }

        /// <summary>
        /// Indicates if an IntelliPrompt member list is supported for a particular token text.
        /// </summary>
        public override bool IntelliPromptMemberListSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Resets the LineCommentDelimiter property to its default value.
        /// </summary>
        public override void ResetLineCommentDelimiter()
        {
            // Must stay equal to the value compared in ShouldSerializeLineCommentDelimiter, or the
            // default would be persisted.
            LineCommentDelimiter = "//";
        }

        /// <summary>
        /// Determines if the LineCommentDelimiter property should be persisted.
        /// </summary>
        /// <returns>true if the delimiter differs from its default value.</returns>
        public override bool ShouldSerializeLineCommentDelimiter()
        {
            return (LineCommentDelimiter != "//");
        }

        /// <summary>
        /// Sets the collapsed text for the specified node.
        /// </summary>
        /// <param name="node">An OutliningNode.</param>
        public override void SetOutliningNodeCollapsedText(ActiproSoftware.SyntaxEditor.OutliningNode node)
        {
            // Reference tokens and stream
            ActiproSoftware.SyntaxEditor.TokenCollection tokens = node.Document.Tokens;
            // The node start is looked up as a token index; only multi-line comment nodes get
            // custom collapsed text, others keep the editor default.
            int startTokenIndex = tokens.IndexOf(node.StartOffset);
            ActiproSoftware.SyntaxEditor.Token startToken = tokens[startTokenIndex];

            // Get the start token key and set collapsed text accordingly
            string key = startToken.Key;

            if (key == "MultiLineCommentStartToken")
                node.CollapsedText = "/**/";
        }

        /// <summary>
        /// Presents IntelliPrompt completion for the word at the SyntaxEditor's caret offset or when
        /// typing a character.
        /// </summary>
        /// <param name="syntaxEditor">The SyntaxEditor.</param>
        /// <returns>The result of the base implementation.</returns>
        public override bool IntelliPromptCompleteWord(ActiproSoftware.SyntaxEditor.SyntaxEditor syntaxEditor)
        {
            // Get a TextStream from the caret position within the document
            ActiproSoftware.SyntaxEditor.TextStream stream;
            stream = syntaxEditor.Document.GetTextStream(syntaxEditor.Caret.Offset);

            // Get a reference to the current or previous token, depending on the caret location
            if (stream.IsAtTokenStart)
            {
                // At the document start there is no previous token, so the stream stays at offset
                // 0.
                if (stream.Offset > 0)
                    stream.GoToPreviousToken();
            }
            else
                stream.GoToCurrentTokenStart();

            // Pre-select text at the caret offset
            string text = stream.TokenText;

            // Reset member list to allow specific characters to accept member list items.
            ActiproSoftware.SyntaxEditor.IntelliPromptMemberList memberList = syntaxEditor.IntelliPrompt.MemberList;
            // Clears any allowed-character set left from an earlier list before it is filled
            // again.
            memberList.ResetAllowedCharacters();

            // Member list/image list setup
            memberList.ImageList = ActiproSoftware.SyntaxEditor.SyntaxEditor.ReflectionImageList;
            // Index into the editor's reflection image list, used for every item.
            int imageIndex = 19;

            // Single item completion setup
            memberList.CompleteOnSingleClickEnabled = true;

            // Populate member list items.
            memberList.Clear();
            // Pattern groups 10 through 14 of the default lexical state hold the completable
            // keywords; changing the language definition's group order breaks this range.
            for (int i=10; i<15; i++) // LexicalPatternSetGroup keyword/symbol group 1
            {
                foreach (ActiproSoftware.SyntaxEditor.Addons.Dynamic.LexicalPattern item in ((ActiproSoftware.SyntaxEditor.Addons.Dynamic.DynamicLexicalState)syntaxEditor.Document.Language.DefaultLexicalState).LexicalPatternGroups[i])
                {
                    // Case-insensitive prefix match against the text of the token at the caret,
                    // using the current culture.
                    if (item.Pattern.StartsWith(text, true, System.Globalization.CultureInfo.CurrentCulture))
                    {
                        string desc = "";

                        // Without loaded API function data, items are listed with an empty
                        // description.
                        if (MainForm.API_func != null)
                            foreach (XML.APIFunctions.FunctionRow row in MainForm.API_func.Function)
                            {
                                if (row.keyword == item.Pattern)
                                {
                                    // The description is HTML shown in the tooltip: the
                                    // declaration, then the description in green.
                                    desc = row.declaration + "<br /><span style=\"color: green\">" + row.description + "</span>";
                                    break;
                                }
                            }

                        memberList.Add(new ActiproSoftware.SyntaxEditor.IntelliPromptMemberListItem(item.Pattern, imageIndex, desc));
                    }
                }
            }

            // Show completor
            if (memberList.Count > 0)
                memberList.CompleteWord(stream.Token.StartOffset, text.Length);

            // The base implementation still runs after the custom list is shown, and its result is
            // returned.
            return base.IntelliPromptCompleteWord(syntaxEditor);
        }

        /// <summary>
        /// Indicates if an IntelliPrompt quick info is supported for a particular token text.
        /// </summary>
        public override bool IntelliPromptQuickInfoSupported
        {
            get { return true; }
        }
    }
}
