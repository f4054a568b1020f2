/*
 * Base item data with a display name, description, price and holding capacity. It also offers
 * static loading through a loader that maps an item name to a resource path under
 * Generated/Article. Use and OnBought are empty hooks for subclasses to override.
 */
using UnityEngine;

namespace TORVAVIA
{
    public class Article : Entity
    {
        [SerializeField]
        string displayName;

        [Multiline, SerializeField]
        string description;

        [SerializeField]
        int price;

        public int sortingOrder;

        /// <summary>
        /// 所持数の上限
        /// </summary>
        [SerializeField]
        int capacity;

        public string DisplayName => displayName;

        public string Description
        {
            get { return description; }
            protected set { description = value; }
        }

        public virtual int Price => price;

        /// <summary>
        /// A quarter of Price with integer division, never below 1, e.g. 10 gives 2 and 3 gives 0,
        /// so 1.
        /// </summary>
        public int SellToShopPrice => Mathf.Max(Price / 4, 1);

        /// <summary>
        /// Uses the virtual Price, so a subclass's price rule also decides whether the item can be
        /// sold.
        /// </summary>
        public bool SellableToShop => Price > 0;

        public virtual Sprite Icon => null;
        public int Capacity => capacity;

        public static Article Load(string name)
        {
            var loader = new ArticleLoader();
            return loader.Load(name);
        }

        /// <summary>
        /// Starts the load with no callback and hands the loader back, so the caller waits on it to
        /// get the result.
        /// </summary>
        public static ArticleLoader LoadAsync(string name)
        {
            var loader = new ArticleLoader();
            loader.LoadAsync(name, null);
            return loader;
        }

        public virtual void Use(Transform parent, SelectStages.ArticleList articleList)
        {

        }

        /// <summary>
        /// 買った時
        /// </summary>
        public virtual void OnBought()
        {
        }
    }

    public class ArticleLoader : WeakCachedResourceLoader<Article>
    {
        protected override string GetPath(string name)
        {
            return "Generated/Article/" + name;
        }
    }
}
