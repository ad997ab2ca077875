using UnityEngine;

namespace Tools
{
    public class GameObjectTools
    {
        /// <summary>
        /// Создать пустой game object.
        /// </summary>
        /// <param name="name">Название создаваемого объекта.</param>
        /// <returns></returns>
        public static GameObject InstantiateEmptyGO(string name)
        {
            // With no parent the object stays at the scene root at world origin.
            return InstantiateEmptyGO(null, Vector3.zero, name);
        }

        /// <summary>
        /// Создать пустой game object и поместить его в родителя.
        /// </summary>
        /// <param name="parent">Родитель создаваемого объекта.</param>
        /// <param name="name">Название создаваемого объекта.</param>
        /// <returns></returns>
        public static GameObject InstantiateEmptyGO(Transform parent, string name)
        {
            return InstantiateEmptyGO(parent, Vector3.zero, name);
        }

        /// <summary>
        /// Создать пустой game object и поместить его в родителя + установить локальное позиционирование.
        /// </summary>
        /// <param name="parent">Родитель создаваемого объекта.</param>
        /// <param name="localPos">Локальная позиция для создаваемого объекта.</param>
        /// <param name="name">Название создаваемого объекта.</param>
        /// <returns></returns>
        public static GameObject InstantiateEmptyGO(Transform parent, Vector3 localPos, string name = "new GameObject")
        {
            // A new GameObject starts at world origin with unit scale in the active scene.
            var container = new GameObject(name);

            if (parent != null)
            {
                // Parenting keeps the world position, so the local position is set afterwards to
                // place the object relative to the parent.
                SetParentWithSaveLocalScale(container.transform, parent);
            }
            //Установка позиции для child (локальная позиция)
            container.transform.localPosition = localPos;
            return container;
        }

        /// <summary>
        /// Установить родителя с сохранением локального скейла.
        /// </summary>
        /// <param name="transform">Устанавливаемый трансформ.</param>
        /// <param name="parent">Родитель.</param>
        public static void SetParentWithSaveLocalScale(Transform transform, Transform parent)
        {
            // SetParent keeps world scale by default, which would change localScale under a scaled
            // parent. For example, a child at scale 1 under a parent scaled 2 would become 0.5;
            // this restores it to 1. Position and rotation still keep their world values.
            var localSkale = transform.transform.localScale;
            transform.transform.SetParent(parent);
            transform.transform.localScale = localSkale;
        }

        /// <summary>
        /// Получение Transform элемента, в случае отсутствия - null.
        /// </summary>
        /// <param name="parent">Родительский элемент, в котором идет поиск.</param>
        /// <param name="elementName">Имя ребенка для поиска.</param>
        /// <returns></returns>
        public static Transform TryFindElement(GameObject parent, string elementName)
        { 
            // parent must not be null; reading its transform throws otherwise.
            return TryFindElement(parent.transform, elementName);
        }

        /// <summary>
        /// Получение Transform элемента, в случае отсутствия - null.
        /// </summary>
        /// <param name="parent">Родительский элемент, в котором идет поиск.</param>
        /// <param name="elementName">Имя ребенка для поиска.</param>
        /// <returns></returns>
        public static Transform TryFindElement(Transform parent, string elementName)
        {
            // Transform.Find matches direct children only, unless the name is a path with '/'. It
            // also finds inactive children and returns the first match when names repeat.
            var result = parent.Find(elementName);
            if (result == null)
            {
            }
            return result;
        }

        /// <summary>
        /// Добавление или получение компонента.
        /// </summary>
        /// <typeparam name="T">Тип компонента.</typeparam>
        /// <param name="target">Объект, к которому используется функция.</param>
        /// <returns></returns>
        public static T AddOrGetComponent<T>(GameObject target) where T : Component
        {
            // The check uses Unity's null comparison, so a destroyed component counts as missing
            // and a new one is added.
            T result = target.GetComponent<T>();
            if (result == null)
            {
                result = target.AddComponent<T>();
            }
            else
            {
            }
            return result;
        }

        /// <summary>
        /// Добавить или получить пустой GameObject
        /// </summary>
        /// <param name="target">Target объект.</param>
        /// <param name="addedGOName">Имя для добавляемого объекта.</param>
        /// <returns></returns>
        public static GameObject AddOrGetEmptyGO(GameObject target, string addedGOName)
        {
            // Only a direct child, or a '/' path, is reused. A deeper object with the same name is
            // not found, and a new child is created.
            var emptyGOTransformResult = TryFindElement(target, addedGOName);

            GameObject emptyGOResult;
            //Если не найден объект на сцене.
            if (emptyGOTransformResult == null)
            {
                // The new child is created at local position zero with local scale 1.
                emptyGOResult = InstantiateEmptyGO(target.transform, addedGOName);
            }
            else
            {
                emptyGOResult = emptyGOTransformResult.gameObject;
            }

            return emptyGOResult;
        }
    }
}
