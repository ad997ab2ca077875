/*
 * Ties a GameObject to a native AR user anchor for the object's lifetime. Awake subscribes to the
 * session's static anchor events, then registers the anchor and keeps its identifier. When a
 * removal event carries that identifier, the GameObject is destroyed. OnDestroy unsubscribes and
 * removes the native anchor.
 */
using System;
using UnityEngine;
using UnityEngine.XR.iOS;

namespace UnityEngine.XR.iOS
{
	public class UnityARUserAnchorComponent : MonoBehaviour
	{
		private string m_AnchorId;

		public string AnchorId {
			get { return m_AnchorId; }
		}

		void Awake()
		{
			UnityARSessionNativeInterface.ARUserAnchorUpdatedEvent += GameObjectAnchorUpdated;
	        UnityARSessionNativeInterface.ARUserAnchorRemovedEvent += AnchorRemoved;
	        // The returned identifier links later removal events, and the removal in OnDestroy, to
	        // this object.
	        m_AnchorId = UnityARSessionNativeInterface.GetARSessionNativeInterface().AddUserAnchorFromGameObject(gameObject).identifierStr;
		}

		// Use this for initialization
		void Start ()
		{
		}

	    public void AnchorRemoved(ARUserAnchor anchor)
	    {
	        // Removal events for all anchors arrive here, so only a matching identifier destroys
	        // this object.
	        if (anchor.identifier.Equals(m_AnchorId))
	        {
	            Destroy(gameObject);
	        }
	    }
	    void OnDestroy()
		{
			UnityARSessionNativeInterface.ARUserAnchorUpdatedEvent -= GameObjectAnchorUpdated;
	        UnityARSessionNativeInterface.ARUserAnchorRemovedEvent -= AnchorRemoved;
	        // Also runs after a removal event, so the session is asked to remove an anchor it
	        // already reported as removed.
	        UnityARSessionNativeInterface.GetARSessionNativeInterface().RemoveUserAnchor(m_AnchorId);
		}

		private void GameObjectAnchorUpdated(ARUserAnchor anchor)
		{
		}
	}
}
