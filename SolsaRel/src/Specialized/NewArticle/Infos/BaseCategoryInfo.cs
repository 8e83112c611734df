/*
 * Data for one gallery category: caption, sort position, attached object and its items; ToString
 * returns the caption.
 */
namespace SolsaRel.Specialized.NewArticle.Infos {
    public class BaseCategoryInfo {
        public int OrderPosition { get; set; }
        public object Tag { get; set; }
        public string Text { get; set; }
        public BaseItemInfo[] Items { get; set; }

        public override string ToString() {
            return Text;
        }
    }
}
