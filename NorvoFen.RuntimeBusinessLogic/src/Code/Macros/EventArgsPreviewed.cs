/*
 * Event arguments that add no members of their own to EventArgsPreviewing; the constructor passes
 * the web project and the previewed file's path unchanged to the base class.
 */
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Macros {
    public class EventArgsPreviewed : EventArgsPreviewing {

        /// <summary>
        /// EventArgsPreviewedの初期化処理。
        /// </summary>
        /// <param name="webProject">ウェブプロジェクトを表すオブジェクト。</param>
        /// <param name="path">プレビューしているファイルへのパス。</param>
        public EventArgsPreviewed(WebProject webProject, string path)
            : base(webProject, path) {
        }

    }
}
