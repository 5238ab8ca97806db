/*
 * Extension helpers shared across the game: list formatting and lookups, colour alpha, vector
 * angles, RectTransform sizing, transform and hierarchy searches, callback-based waits that run as
 * coroutines on a given MonoBehaviour, raycasts, debug rays and object shaking. Most are one-step
 * wrappers over Unity calls. The wait helpers poll once per frame and run their callback when a
 * condition, a yield instruction or a frame count is met. The shake helpers attach an ObjectShake
 * to an object the first time and reuse it afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class UnityExtensions {
    /// <summary>
    /// Appends log(item) plus separator for every item, then cuts the last separator off the end.
    /// For [1, 2] with ", " it builds "1, 2, " and returns "1, 2". An empty list returns an empty
    /// string.
    /// </summary>
    public static string Stringify<T>(this List<T> list, Func<T, string> log, string separator = "") {
        var logged = string.Empty;
        if(list.Count > 0) {
            var removeLen = separator.Length;
            list.ForEach(i => logged += log(i) + separator);
            return logged.Remove(logged.Length - removeLen, removeLen);
        }
        return logged;
    }

    public static string Log<T>(this List<T> list) {
        // One item per line via ToString, with no newline after the last.
        return list.Stringify(i => i.ToString(), "\n");
    }

    /// <summary>
    /// The item at index wrapped into the list's range, so any index, negative or past the end,
    /// gives an item: for 3 items, index 4 gives item 1 and index -1 gives item 2.
    /// </summary>
    public static T WrapIndex<T>(this List<T> list, int index) {
        return list[index.Wrap(list)];
    }

    /// <summary>
    /// Keys each item by its id. Two items with one id make Add throw.
    /// </summary>
    public static Dictionary<string, T> ConvertToDict<T>(this List<T> list) where T : IGameData {
        var dict = new Dictionary<string, T>();
        list.ForEach(i => dict.Add(i.Id, i));
        return dict;
    }

    public static HashSet<T> ToHash<T>(this List<T> list) {
        return new HashSet<T>(list);
    }

    /// <summary>
    /// Ids are saved without their type prefix to shrink the save; these put it back on load and
    /// take it off again on save, one id at a time.
    /// </summary>
    public static List<string> AddPrefix(this List<string> ids, string prefix) {
        return ids.ConvertAll(id => id.AddPrefix(prefix));
    }

    public static List<string> RemovePrefix(this List<string> ids, string prefix) {
        return ids.ConvertAll(id => id.RemovePrefix(prefix));
    }

    public static float GetSize(this Vector2 v, ScrollDirection direction) {
        // Only Horizontal reads x; every other direction reads y.
        return direction == ScrollDirection.Horizontal ? v.x : v.y;
    }

    /// <summary>
    /// Horizontal matches Left and Right, Vertical matches Up and Down; None matches neither.
    /// </summary>
    public static bool Matches(this ScrollDirection scroll, Direction direction) {
        // Every value other than Horizontal takes the second branch, so it is tested against Up
        // and Down.
        return scroll == ScrollDirection.Horizontal
            ? direction == Direction.Left || direction == Direction.Right
            : direction == Direction.Up || direction == Direction.Down;
    }

    #region Graphics

    public static void SetAlpha(this MaskableGraphic graphic, float alpha) {
        // Color is a struct, so the copy is changed and assigned back; setting graphic.color.a in
        // place would not compile.
        var color = graphic.color;
        color.a = alpha;
        graphic.color = color;
    }

    public static void SetAlpha(this Renderer renderer, float alpha) {
        // Reading renderer.material gives this renderer its own material instance, so renderers
        // sharing the original material keep their alpha.
        var color = renderer.material.color;
        color.a = alpha;
        renderer.material.color = color;
    }

    #endregion

    #region Vector2 & 3

    public static float GetAngle(this Vector3 v, Vector3 v2, Vector3 n) {
        // Signed angle in degrees from v to v2, between -180 and 180, its sign taken from n. For v
        // (1,0,0), v2 (0,1,0) and n (0,0,1) the cross product is (0,0,1), so atan2(1, 0) gives 90;
        // swapping v and v2 gives -90.
        return Mathf.Atan2(Vector3.Dot(n, Vector3.Cross(v, v2)), Vector3.Dot(v, v2)) * Mathf.Rad2Deg;
    }

    public static float GetAngle(this Vector2 v, Vector2 v2) {
        // The vectors widen to z = 0 and turn about +Z, so a turn from +X toward +Y is positive:
        // (1,0) to (0,1) gives 90.
        return GetAngle(v, v2, Vector3.forward);
    }

    public static Vector3 With(this Vector3 original, float? x = null, float? y = null, float? z = null) {
        // A null argument keeps that component, so v.With(y: 0) drops v onto the XZ plane while
        // keeping x and z.
        return new Vector3(x ?? original.x, y ?? original.y, z ?? original.z);
    }

    #endregion

    #region UI

    public static void MatchHeight(this Component component, RectTransform transform) {
        // rect.size is the laid-out size, which can differ from sizeDelta when the anchors are
        // stretched.
        component.SetHeight(transform.rect.size.y);
    }

    public static void MatchWidth(this Component component, RectTransform transform) {
        component.SetWidth(transform.rect.size.x);
    }

    public static void SetHeight(this Component component, float size) {
        component.SetSize(RectTransform.Axis.Vertical, size);
    }

    public static void SetWidth(this Component component, float size) {
        component.SetSize(RectTransform.Axis.Horizontal, size);
    }

    static void SetSize(this Component component, RectTransform.Axis axis, float size) {
        // SetSizeWithCurrentAnchors changes the offsets so the rect takes this size without moving
        // its anchors.
        component.GetRect().SetSizeWithCurrentAnchors(axis, size);
    }

    #endregion

    #region Transform

    public static void SetWorldPos(this Transform transform, float? x = null, float? y = null, float? z = null) {
        // Each null coordinate keeps the current value, so SetWorldPos(y: 0) moves the object only
        // vertically, onto y = 0.
        transform.position = new Vector3(x ?? transform.position.x, y ?? transform.position.y, z ?? transform.position.z);
    }

    public static void SetLocalPos(this Transform transform, float? x = null, float? y = null, float? z = null) {
        transform.localPosition = new Vector3(x ?? transform.localPosition.x, y ?? transform.localPosition.y, z ?? transform.localPosition.z);
    }

    public static void SetAnchorPos(this RectTransform rect, float? x = null, float? y = null) {
        rect.anchoredPosition = new Vector3(x ?? rect.anchoredPosition.x, y ?? rect.anchoredPosition.y);
    }

    public static void SetScale(this Transform transform, float scale) {
        // Same factor on all three axes, replacing the local scale rather than multiplying it.
        transform.SetScale(scale, scale, scale);
    }

    public static void SetScale(this Transform transform, float x, float y, float z) {
        transform.localScale = new Vector3(x, y, z);
    }

    /// <summary>
    /// Parents without keeping the world position, so the local position, rotation and scale it
    /// had stay as they are under the new parent.
    /// </summary>
    public static void ParentTo(this Transform transform, Transform parent) {
        transform.SetParent(parent, false);
    }

    #endregion

    #region AnimationCurve Extension Methods

    public static Tuple<float, float> GetRange(this AnimationCurve curve) {
        // The values, not the times, of the keyframes are folded through Min and Max, starting
        // from float.MaxValue and float.MinValue. An empty curve returns that starting pair
        // unchanged.
        var minTime = float.MaxValue;
        var maxTime = float.MinValue;
        for(var i = 0; i < curve.length; i++) {
            var val = curve[i].value;
            minTime = val.Min(minTime);
            maxTime = val.Max(maxTime);
        }
        return Tuple.Create(minTime, maxTime);
    }

    public static float GetDuration(this AnimationCurve curve) {
        // AnimationCurve keeps its keys ordered by time, so the last key's time is the length
        // measured from 0: keys at 0.5 and 2 give 2. A curve with no keys gives 0.
        return (curve.length > 0) ? curve[curve.length - 1].time : 0f;
    }

    #endregion

    #region GameObject

    public static void ClearTagRecursively<T>(this T obj) where T : Component {
        // Untagged is Unity's built-in default tag.
        obj.SetTagRecursively("Untagged");
    }

    public static void SetTagRecursively<T>(this T obj, string tag) where T : Component {
        // Setting tag on a component sets it on its GameObject. Each child Transform then
        // recurses, so the whole hierarchy is covered depth-first.
        obj.tag = tag;
        foreach(Transform c in obj.transform) {
            c.SetTagRecursively(tag);
        }
    }

    public static void SetLayerRecursively(this GameObject go, int layer) {
        go.transform.SetLayerRecursively(layer);
    }

    public static void SetLayerRecursively(this Transform transform, int layer) {
        // Only objects with a Renderer take the layer. Others, such as empty parents, keep theirs,
        // though their children are still visited.
        if(transform.GetComponent<Renderer>() != null) {
            transform.gameObject.layer = layer;
        }
        foreach(Transform c in transform) {
            c.SetLayerRecursively(layer);
        }
    }

    public static void SetActive<T>(this T component, bool state) where T : Component {
        // Acts on the whole GameObject, not just this component's enabled flag.
        component.gameObject.SetActive(state);
    }

    /// <summary>
    /// Logs an error naming the object when it has no T, then returns null as GetComponent does.
    /// </summary>
    public static T GetSafeComponent<T>(this GameObject obj) where T : Component {
        var component = obj.GetComponent<T>();
        if(component == null) {
            Debug.LogError("Expected a " + typeof(T).Name + " on " + obj.name + " but found none\n", obj);
        }
        return component;
    }

    public static T GetSafeComponent<T>(this Component component) where T : Component {
        return component.gameObject.GetSafeComponent<T>();
    }

    #endregion

    #region Hierarchy

    public static List<Transform> GetChildren(this Transform transform) {
        // Direct children only, copied into a new list in sibling order.
        var children = new List<Transform>();
        foreach(Transform child in transform) {
            children.Add(child);
        }
        return children;
    }

    public static void DestroyChildren(this Transform transform) {
        // The children are copied to a list first because SetParent changes the child set being
        // walked. Destroy only removes objects at the end of the frame, so unparenting takes them
        // out of the hierarchy at once and childCount and Find stop seeing them straight away.
        transform.GetChildren().ForEach(t => {
            t.SetParent(null);
            UnityEngine.Object.Destroy(t.gameObject);
        });
    }

    /// <summary>
    /// Paths are relative to transform, "A/B" being child B of child A, as Transform.Find takes
    /// them. A path that leads nowhere, or an object without T, gives null.
    /// </summary>
    public static T FindComponent<T>(this Transform transform, string path) where T : Component {
        var child = transform.Find(path);
        return child != null ? child.GetComponent<T>() : null;
    }

    public static RectTransform FindRect(this Transform transform, string name) {
        // name is passed on as a path, so "A/B" works here too.
        return transform.FindComponent<RectTransform>(name);
    }

    public static GameObject FindGameObject(this Transform transform, string path) {
        var child = transform.Find(path);
        return child != null ? child.gameObject : null;
    }

    /// <summary>
    /// The T of each direct child of the object at path (of transform itself when no path is
    /// given), in child order, inactive children included; children without T are skipped.
    /// </summary>
    public static List<T> FindComponents<T>(this Transform transform, string path = null) where T : Component {
        var components = new List<T>();
        // A null path means transform itself; a path that finds nothing gives an empty list.
        var parent = path == null ? transform : transform.Find(path);
        if(parent != null) {
            foreach(Transform child in parent) {
                var component = child.GetComponent<T>();
                if(component != null) {
                    components.Add(component);
                }
            }
        }
        return components;
    }

    /// <summary>
    /// Every T on transform and all below it, inactive ones included.
    /// </summary>
    public static List<T> FindComponentsInChildren<T>(this Transform transform) where T : Component {
        return new List<T>(transform.GetComponentsInChildren<T>(true));
    }

    /// <summary>
    /// Depth-first search of everything below transform for the first object of that name, at any
    /// depth; null when there is none.
    /// </summary>
    public static Transform Search(this Transform transform, string name) {
        foreach(Transform child in transform) {
            // A child that matches is returned before its own children are searched; transform's
            // own name is never compared.
            var found = child.name == name ? child : child.Search(name);
            if(found != null) {
                return found;
            }
        }
        return null;
    }

    #endregion

    #region Coroutines

    public static void WaitForReal(this MonoBehaviour mono, float seconds, Action callback) {
        // Measured with realtimeSinceStartup, so Time.timeScale, even at 0, does not delay it,
        // unlike WaitFor, whose WaitForSeconds runs on scaled time. The time is checked once per
        // frame, so the callback fires on the first frame at or past the end.
        var endTime = Time.realtimeSinceStartup + seconds;
        mono.WaitUntil(() => Time.realtimeSinceStartup >= endTime, callback);
    }

    public static void WaitFor(this MonoBehaviour mono, float seconds, Action callback) {
        // Each wait runs as a coroutine on mono, so deactivating or destroying mono's GameObject
        // stops it and the callback never fires.
        mono.StartCoroutine(WaitForYield(new WaitForSeconds(seconds), callback));
    }

    public static void WaitForEndOfFrame(this MonoBehaviour mono, Action callback) {
        mono.StartCoroutine(WaitForYield(new WaitForEndOfFrame(), callback));
    }

    public static void WaitForFrame(this MonoBehaviour mono, Action callback) {
        // Yielding null resumes on the next frame.
        mono.StartCoroutine(WaitForYield(null, callback));
    }

    public static void WaitForFrames(this MonoBehaviour mono, int frames, Action callback) {
        // With frames of 0 or less the loop never yields, so the callback runs inside
        // StartCoroutine before this returns.
        mono.StartCoroutine(WaitForFrames(frames, callback, mono));
    }

    public static void WaitForOp<U>(this MonoBehaviour mono, U operation, Action<U> callback) where U : AsyncOperation {
        // isDone is polled once per frame, and the finished operation is handed to the callback.
        mono.WaitUntil(() => operation.isDone, () => Extensions.AttemptInvoke(callback, operation));
    }

    public static void WaitForWeb(this MonoBehaviour mono, WWW www, Action<WWW> callback) {
        mono.WaitUntil(() => www.isDone, () => Extensions.AttemptInvoke(callback, www));
    }

    /// <summary>
    /// Calls back every frame while the request runs, and once more when it is done.
    /// </summary>
    public static void LoopForWeb(this MonoBehaviour mono, WWW www, Action<WWW> callback) {
        mono.StartCoroutine(LoopForWeb(www, callback));
    }

    private static IEnumerator LoopForWeb(WWW www, Action<WWW> callback) {
        // The first call happens inside StartCoroutine before LoopForWeb returns. A request
        // already done gets only the single call after the loop.
        while(!www.isDone) {
            Extensions.AttemptInvoke(callback, www);
            yield return null;
        }

        Extensions.AttemptInvoke(callback, www);
    }

    public static void WaitUntil(this MonoBehaviour mono, Func<bool> handler, Action callback) {
        // The handler is tested right away, so a condition already true runs the callback before
        // WaitUntil returns; after that it is tested once per frame.
        mono.StartCoroutine(WaitForHandler(handler, callback));
    }

    private static IEnumerator WaitForYield(YieldInstruction instruction, Action callback) {
        // A null instruction waits a single frame.
        yield return instruction;

        callback.AttemptInvoke();
    }

    private static IEnumerator WaitForHandler(Func<bool> handler, Action callback) {
        // A null handler counts as already met, so the callback runs at once.
        while(handler != null && !handler()) {
            yield return null;
        }

        callback.AttemptInvoke();
    }

    private static IEnumerator WaitForFrames(int frames, Action callback, MonoBehaviour host) {
        for(var i = 0; i < frames; i++) {
            yield return null;
        }

        callback.AttemptInvoke();
    }

    #endregion

    #region Spacial

    public static void RefreshShader(this Material material) {
        // Looks the shader up again by the material's own shader name and assigns whatever
        // Shader.Find returns.
        material.shader = Shader.Find(material.shader.name);
    }

    public static List<RaycastHit> RaycastAll(this Ray ray, float distance, int layermask) {
        var list = new List<RaycastHit>();
        list.AddRange(Physics.RaycastAll(ray, distance, layermask));
        // Physics.RaycastAll returns hits in no set order, so they are sorted nearest first.
        list.Sort((x, y) => x.distance.CompareTo(y.distance));
        return list;
    }

    public static void Draw(this Ray ray, float length, Color colour = default(Color)) {
        // Ray keeps its direction normalised, so length is in world units.
        Debug.DrawRay(ray.origin, ray.direction * length, colour);
    }

    public static void Draw(this Ray ray, float length, float duration, Color colour = default(Color)) {
        // The line stays for duration seconds instead of a single frame.
        Debug.DrawRay(ray.origin, ray.direction * length, colour, duration);
    }

    public static Vector3 RandomInBounds(this Rect rect, float z = 0) {
        // Random.Range with floats can return either end, so points on the edges are possible; z
        // is the same for every point.
        var x = UnityEngine.Random.Range(rect.xMin, rect.xMax);
        var y = UnityEngine.Random.Range(rect.yMin, rect.yMax);
        return new Vector3(x, y, z);
    }

    public static Vector3 RotatePointAroundPivot(this Vector3 point, Vector3 pivot, Vector3 angles) {
        // Rotates the offset from pivot and adds pivot back: point (1,0,0), pivot (0,0,0) and
        // angles (0,90,0) give (0,0,-1).
        var dir = point - pivot;
        var rot = Quaternion.Euler(angles);
        dir = rot * dir;
        point = dir + pivot;
        return point;
    }

    public static void Shake(this GameObject obj, float magnitude, ObjectShake.Type type) {
        // Reuses the ObjectShake an earlier call added, adding one only when the object has none.
        var shake = obj.transform.GetComponent<ObjectShake>();
        if(shake == null) {
            shake = obj.gameObject.AddComponent<ObjectShake>();
        }
        shake.StartShake(magnitude, type);
    }

    public static void Shake(this GameObject obj, float magnitude, float duration, float speed) {
        var shake = obj.transform.GetComponent<ObjectShake>();
        if (shake == null) {
            shake = obj.gameObject.AddComponent<ObjectShake>();
        }
        // This overload always shakes with ObjectShake.Type.All.
        shake.StartShake(magnitude, ObjectShake.Type.All, duration, speed);
    }

    public static void Shake(this GameObject obj, float magnitude, ObjectShake.Type type, Vector3 direction) {
        var shake = obj.transform.GetComponent<ObjectShake>();
        if(shake == null) {
            shake = obj.gameObject.AddComponent<ObjectShake>();
        }
        shake.StartShake(magnitude, type, direction);
    }

    public static void Shake(this GameObject obj, float magnitude, ObjectShake.Type type, float duration, float speed) {
        var shake = obj.transform.GetComponent<ObjectShake>();
        if (shake == null) {
            shake = obj.gameObject.AddComponent<ObjectShake>();
        }
        shake.StartShake(magnitude, type, duration, speed);
    }

    /// <summary>
    /// Puts a shaken object back at its rest position. An object never shaken is left as it is.
    /// </summary>
    public static void ResetShake(this GameObject obj) {
        var shake = obj.GetComponent<ObjectShake>();
        if(shake != null) {
            shake.ResetPos();
        }
    }

    #endregion
}
