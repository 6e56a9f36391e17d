/*
 * Keeps reusable copies of a prefab in two lists, available and busy, and moves objects between
 * them on Get and Return. The pool grows when the available list is empty. With activity control
 * on, the list an object is in is mirrored by its active state: available copies are inactive and
 * busy ones are active.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ALNERO.Utilities
{
    public class Pool
    {
        public bool ControlObjectsActivity
        {
            get
            {
                return _controlObjectsActivity;
            }

            set
            {
                // Turning control on syncs every object's active state with its list. Turning it
                // off leaves objects as they are.
                if (value != _controlObjectsActivity)
                {
                    _controlObjectsActivity = value;
                    if (value)
                    {
                        foreach (var item in _availablePool)
                        {
                            item.SetActive(false);
                        }

                        foreach (var item in _busyPool)
                        {
                            item.SetActive(true);
                        }
                    }
                }
            }
        }

        private List<GameObject> _availablePool;
        private List<GameObject> _busyPool;

        private GameObject _origin;
        private Transform _container;
        private int _enlargeStep;

        private bool _controlObjectsActivity;

        public Pool(GameObject origin,
          int size,
          Transform container,
          bool controlObjectsActivity = true,
          int enlargeStep = 5)
        {
            _availablePool = new List<GameObject>();
            _busyPool = new List<GameObject>();
            _origin = origin;
            _container = container;
            _controlObjectsActivity = controlObjectsActivity;
            _enlargeStep = enlargeStep;
            // Creates size copies under container up front.
            AddObjects(size);
        }

        private void AddObjects(int count)
        {
            for (int i = 0; i < count; i++)
            {
                GameObject item = Object.Instantiate(_origin, _container);
                _availablePool.Add(item);
                if (_controlObjectsActivity)
                {
                    item.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Returns a new array of the busy objects, so a caller can loop over it while returning
        /// objects.
        /// </summary>
        public GameObject[] RequestActiveObjects()
        {
            return _busyPool.ToArray();
        }

        public GameObject Get()
        {
            // An empty pool grows by _enlargeStep copies, five by default, before handing one out.
            if (_availablePool.Count == 0)
            {
                AddObjects(_enlargeStep);
            }

            // Objects are handed out from the front of the available list.
            GameObject result = _availablePool[0];
            _availablePool.RemoveAt(0);
            _busyPool.Add(result);
            if (_controlObjectsActivity)
            {
                result.SetActive(true);
            }

            return result;
        }

        public void Return(GameObject target)
        {
            // Objects this pool has not handed out are ignored, so a second return of the same
            // object does nothing.
            if (_busyPool.Contains(target))
            {
                _busyPool.Remove(target);
                _availablePool.Add(target);
                if (_controlObjectsActivity)
                {
                    target.SetActive(false);
                }
            }
        }
    }
}
