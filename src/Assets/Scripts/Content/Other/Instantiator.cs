/*
 * Spreads GameObject creation across frames. Callers queue InstantiateProps either in one plain
 * list or in named batches, and Update creates the objects. Each frame, Update serves the first
 * started batch in the order batches were added and creates up to that batch's per-frame count.
 * Only when no batch is started does it create one object from the plain list. A batch must exist
 * through AddBatch before AddToBatch or StartBatch is called. It is removed, and its callback run,
 * on the first pass that finds it empty. Outside play mode, objects are created immediately
 * instead of being queued.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Settings for creating one object. A rotation of identity and a scale of one both mean "keep the
/// prefab's own value".
/// </summary>
public class InstantiateProps
{
    public GameObject prefab;
    public Transform parent;
    public Vector3 position;
    public Quaternion rotation = Quaternion.identity;
    public Vector3 scale = Vector3.one;
    /// <summary>
    /// Added to position only in local mode with a prefab; the sum is still written as a world
    /// position.
    /// </summary>
    public Vector3 roomGlobalPos;
    public bool isLocalPosition;
    public Action<GameObject> onInstantiate;
    public string tag;
    public string layer;
}

public class Instantiator : MonoBehaviour
{
    /// <summary>
    /// Filled from GameObjectHelper.FindAny on first access. If that returns null, the lookup runs
    /// again on the next access.
    /// </summary>
    private static Instantiator instance;

    public static Instantiator Instance
    {
        get
        {
            if (instance == null)
            {
                instance = GameObjectHelper.FindAny<Instantiator>();
            }
            return instance;
        }
    }

    /// <summary>
    /// First-in, first-out queue. Update takes one entry per frame from it, and only while no batch
    /// is started.
    /// </summary>
    List<InstantiateProps> instantiateList = new List<InstantiateProps>();

    /// <summary>
    /// Keeps the order in which batches were added, which decides which started batch Update serves
    /// first. batches uses the same names as its keys.
    /// </summary>
    private List<string> batchNames = new List<string>();
    private Dictionary<string, InstantiatePropsBatch> batches = new Dictionary<string, InstantiatePropsBatch>();

    private class InstantiatePropsBatch
    {
        public List<InstantiateProps> objs = new List<InstantiateProps>();
        /// <summary>
        /// With zero or less, ProcessBatch creates nothing and never removes the batch, so while it
        /// is started it stays first in line.
        /// </summary>
        public int objsToProcessInFrame = 1;
        public Action onBatchComplete;
        public bool isStarted = false;
        public string name;
    }

    void Update()
    {
        // A started batch takes the whole frame; the plain list waits until no batch is started.
        var batch = GetFirstStartedBatch();
        if (batch != null)
        {
            ProcessBatch(batch);
        }
        else
        {
            if (instantiateList.Count == 0)
            {
                return;
            }
            var objProps = instantiateList[0];
            InstantiateObj(objProps);
            instantiateList.RemoveAt(0);
        }
    }

    /// <summary>
    /// <para>Add object's props to the instantiate list</para>
    /// <para>In edit mode instantiate immediately</para>
    /// </summary>
    /// <param name="objProps"></param>
    public void Add(InstantiateProps objProps)
    {
        // Outside play mode the object is created synchronously, and onInstantiate runs before Add
        // returns.
        if (!Application.isPlaying)
        {
            InstantiateObj(objProps);
            return;
        }
        
        instantiateList.Add(objProps);
    }
    
    /// <summary>
    /// Create a batch with instantiation
    /// </summary>
    /// <param name="name">name of batch</param>
    /// <param name="objsToProcessInFrame">number of object to instantiate every frame</param>
    public void AddBatch(string name, int objsToProcessInFrame = 1)
    {
        // A duplicate name is rejected with an error, and the existing batch keeps its objects and
        // per-frame count.
        if (batchNames.Contains(name))
        {
            Debug.LogError($"Batch {name} is already added");
            return;
        }

        batchNames.Add(name);
        InstantiatePropsBatch batch = new InstantiatePropsBatch { objsToProcessInFrame = objsToProcessInFrame, name = name };
        batches.Add(name, batch);
    }

    /// <summary>
    /// Add props to instantiation batch
    /// </summary>
    /// <param name="name">name of batch</param>
    /// <param name="objProps">object's props</param>
    public void AddToBatch(string name, InstantiateProps objProps)
    {
        if (!Application.isPlaying)
        {
            InstantiateObj(objProps);
            return;
        }
        // Indexing the dictionary throws KeyNotFoundException if AddBatch was not called for this
        // name.
        var objs = batches[name].objs;
        objs.Add(objProps);
    }

    /// <summary>
    /// Start instantiation batch
    /// </summary>
    /// <param name="name">name of batch</param>
    /// <param name="onBatchComplete">callback when batch is instantiated</param>
    public void StartBatch(string name, Action onBatchComplete = null)
    {
        var batch = batches[name];
        batch.onBatchComplete = onBatchComplete;

        // In edit mode AddToBatch has already created the objects, so the batch is removed at once
        // and its callback runs immediately.
        if (!Application.isPlaying)
        {
            RemoveBatch(batch);
            return;
        }
        batch.isStarted = true;
    }

    public void StartAllBatches(Action onComplete)
    {
        // Loops over a copy because RemoveBatch, which runs in edit mode, removes names from
        // batchNames during the loop.
        var names = new List<string>(batchNames);
        for (int i = 0; i < names.Count; i++)
        {
            var name = names[i];
            var batch = batches[name];
            // Only the last batch in added order gets onComplete, replacing any callback it had;
            // earlier batches keep theirs. With no batches at all, onComplete is never called.
            if (i == names.Count - 1)
            {
                // Last batch instantiation complete callback 
                batch.onBatchComplete = onComplete;
            }
            
            if (!Application.isPlaying)
            {
                RemoveBatch(batch);
                continue;
            }
            batch.isStarted = true;
        }
    }

    /// <summary>
    /// Objects made from a prefab are placed through AngleHelper.OnFloor. When prefab is null, an
    /// empty object is made and placed at position as given, without that adjustment.
    /// </summary>
    private void InstantiateObj(InstantiateProps p)
    {
        GameObject obj;
        if (p.prefab != null)
        {
            if (p.parent != null)
            {
                if (!p.isLocalPosition)
                {
                    var position = AngleHelper.OnFloor(p.position);
                    if (p.rotation != Quaternion.identity)
                    {
                        obj = Instantiate(p.prefab, position, p.rotation, p.parent);
                    }
                    else
                    {
                        // Identity rotation keeps the prefab's own rotation, so the clone is made
                        // under the parent and then moved to the world position.
                        obj = Instantiate(p.prefab, p.parent);
                        obj.transform.position = position;
                    }
                }
                else
                {
                    obj = Instantiate(p.prefab, p.parent);
                    var objTransform = obj.transform;
                    // Local mode still writes a world position offset by roomGlobalPos. For
                    // example, roomGlobalPos (10,5,0) plus position (2,1,0) gives (12,6,0) before
                    // the floor adjustment.
                    objTransform.position = AngleHelper.OnFloor(p.roomGlobalPos + p.position);
                    if (p.rotation != Quaternion.identity)
                    {
                        objTransform.localRotation = p.rotation;
                    }
                }
            }
            else
            {
                if (p.isLocalPosition)
                {
                    obj = Instantiate(p.prefab);
                    var objTransform = obj.transform;
                    objTransform.position = AngleHelper.OnFloor(p.roomGlobalPos + p.position);
                    if (p.rotation != Quaternion.identity)
                    {
                        objTransform.localRotation = p.rotation;
                    }
                }
                else
                {
                    var position = AngleHelper.OnFloor(p.position);
                    if (p.rotation != Quaternion.identity)
                    {
                        obj = Instantiate(p.prefab, position, p.rotation);
                    }
                    else
                    {
                        obj = Instantiate(p.prefab);
                        obj.transform.position = position;
                    }
                }
            }
        }
        else
        {
            obj = new GameObject();
            var objTransform = obj.transform;
            if (p.parent != null)
            {
                // The parent is set before the position so that localPosition below is relative to
                // it.
                objTransform.SetParent(p.parent, false);
            }
            if (!p.isLocalPosition)
            {
                objTransform.position = p.position;
            }
            else
            {
                objTransform.localPosition = p.position;
            }
            if (p.rotation != Quaternion.identity)
            {
                objTransform.localRotation = p.rotation;
            }
        }

        // Tag, layer and scale are applied after placement, and onInstantiate runs last, so the
        // callback sees the finished object.
        if (p.tag != null)
        {
            obj.tag = p.tag;
        }

        if (p.layer != null)
        {
            obj.layer = LayerMask.NameToLayer(p.layer);
        }

        if (p.scale != Vector3.one)
        {
            obj.transform.localScale = p.scale;
        }

        if (p.onInstantiate != null)
        {
            p.onInstantiate(obj);
        }
    }

    private InstantiatePropsBatch GetFirstStartedBatch()
    {
        foreach (var name in batchNames)
        {
            var batch = batches[name];
            if (batch.isStarted)
            {
                return batch;
            }
        }

        return null;
    }

    private void ProcessBatch(InstantiatePropsBatch batch)
    {
        // Example: with objsToProcessInFrame 3 and 5 queued objects, frame one creates 3. Frame
        // two creates 2, then finds the list empty and removes the batch. With exactly 3 objects,
        // removal waits until the next frame.
        for (int i = 0; i < batch.objsToProcessInFrame; i++)
        {
            if (batch.objs.Count == 0)
            {
                RemoveBatch(batch);
                break;
            }
            var obj = batch.objs[0];
            InstantiateObj(obj);
            batch.objs.RemoveAt(0);
        }
    }

    /// <summary>
    /// The batch is removed from both collections before its callback runs, so the callback can add
    /// a new batch under the same name.
    /// </summary>
    private void RemoveBatch(InstantiatePropsBatch batch)
    {
        var name = batch.name;
        batchNames.Remove(name);
        batches.Remove(name);
        if (batch.onBatchComplete != null)
        {
            batch.onBatchComplete();
        }
    }
}
