/// <summary>
/// 画圆手势
/// </summary>
public class GestureInfoCircle {

    /// <summary>
    /// 画圆手势
    /// </summary>
    /// <param name="radius">圆的半径</param>
    /// <param name="center">圆心</param>
    public GestureInfoCircle( float radius, UnityEngine.Vector2 center ) {
        
        // Values are stored exactly as passed with no range check, so a zero or negative radius is
        // kept.
        this.radius = radius;
        this.center = center;
    }

    /// <summary>
    /// 手势半径
    /// </summary>
    public float radius { get; private set; }

    /// <summary>
    /// 圆心
    /// </summary>
    public UnityEngine.Vector2 center { get; private set; }
}

/// <summary>
/// 平移手势
/// </summary>
public class GestureInfoPan {

    /// <summary>
    /// 平移手势
    /// </summary>
    /// <param name="deltaDirection">与上一帧的相比偏移值</param>
    public GestureInfoPan( UnityEngine.Vector2 deltaDirection ) {

        // Vector2 is a value type, so this keeps its own copy and later changes to the caller's
        // vector do not reach it.
        this.deltaDirection = deltaDirection;
    }

    /// <summary>
    /// 相对与上一个平移 移动的位置
    /// </summary>
    public UnityEngine.Vector2 deltaDirection { get; private set; }
}

/// <summary>
/// 单点滑动手势
/// </summary>
public class GestureInfoSwipe {

    /// <summary>
    /// 单点滑动手势
    /// </summary>
    /// <param name="direction">滑动方向</param>
    /// <param name="distance">滑动距离</param>
    /// <param name="firstPosition">滑动起始点</param>
    /// <param name="endPosition">滑动结束点</param>
    public GestureInfoSwipe(UnityEngine.Vector2 direction, float distance, UnityEngine.Vector2 firstPosition, UnityEngine.Vector2 endPosition) {

        // distance is stored separately from the two points and is not derived from them here; for
        // first (0,0) and end (3,4), a caller using straight-line length would pass 5.
        this.direction = direction;
        this.distance = distance;
        this.firstPosition = firstPosition;
        this.endPosition = endPosition;
    }

    /// <summary>
    /// 滑动方向
    /// </summary>
    public UnityEngine.Vector2 direction { get; private set; }

    /// <summary>
    /// 滑动距离
    /// </summary>
    public float distance { get; private set; }

    /// <summary>
    /// 滑动起始点
    /// </summary>
    public UnityEngine.Vector2 firstPosition { get; private set; }

    /// <summary>
    /// 滑动结束点
    /// </summary>
    public UnityEngine.Vector2 endPosition { get; private set; }
}

/// <summary>
/// 点击手势
/// </summary>
public class GestureInfoTap {


    /// <summary>
    /// All properties have private setters and are set only in the constructor, so each instance is
    /// fixed once built.
    /// </summary>
    public GestureInfoTap( UnityEngine.Vector2 position, float duration ) {

        this.position = position;
        // duration is stored unchecked, so zero or negative values pass through.
        this.duration = duration;
    }

    public UnityEngine.Vector2 position { get; private set; }

    public float duration { get; private set; }
}

/// <summary>
/// 双指旋转手势
/// </summary>
public class GestureInfoTwist {

    /// <summary>
    /// 旋转手势
    /// </summary>
    /// <param name="center">双指旋转的中心点</param>
    /// <param name="deltaDistance">相对与上一次 当前的变化量</param>
    /// <param name="position1">第一个指头的位置</param>
    /// <param name="position2">第二个指头的位置</param>
    /// <param name="clockwise">是不是 顺时针</param>
    public GestureInfoTwist( UnityEngine.Vector2 center, float deltaDistance, UnityEngine.Vector2 position1, UnityEngine.Vector2 position2, bool clockwise ) {

        // center is taken as given rather than computed from position1 and position2, and
        // clockwise is passed separately from the sign of deltaDistance.
        this.center = center;
        this.deltaDistance = deltaDistance;
        this.position1 = position1;
        this.position2 = position2;
        this.clockwise = clockwise;
    }

    /// <summary>
    /// 双指旋转的中心点
    /// </summary>
    public UnityEngine.Vector2 center { get; private set; }

    /// <summary>
    /// 相对与上一次 当前的变化量
    /// </summary>
    public float deltaDistance { get; private set; }

    /// <summary>
    /// 第一个指头的位置
    /// </summary>
    public UnityEngine.Vector2 position1 { get; private set; }

    /// <summary>
    /// 第二个指头的位置
    /// </summary>
    public UnityEngine.Vector2 position2 { get; private set; }

    /// <summary>
    /// 是不是 顺时针
    /// </summary>
    public bool clockwise { get; private set; }
}

/// <summary>
/// 单点 方向变化手势  ‘之’字
/// </summary>
public class GestureInfoZigZag {

    /// <summary>
    /// 之字手势
    /// </summary>
    /// <param name="direction">方向</param>
    /// <param name="distance">有效距离</param>
    public GestureInfoZigZag( UnityEngine.Vector2 direction, float distance ) {

        this.direction = direction;
        this.distance = distance;
    }

    /// <summary>
    /// 方向单位向量
    /// </summary>
    public UnityEngine.Vector2 direction { get; private set; }

    /// <summary>
    /// 有效距离
    /// </summary>
    public float distance { get; private set; }
}

/// <summary>
/// 双指放大缩小
/// </summary>
public class GestureInfoZoom {

    /// <summary>
    /// 双指放大缩小
    /// </summary>
    /// <param name="deltaDistance">相对与上一次 双指距离的变化</param>
    /// <param name="center">双指缩放的中心点</param>
    /// <param name="position1">手指1触摸的位置</param>
    /// <param name="position2">手指2触摸的位置</param>
    public GestureInfoZoom( float deltaDistance, UnityEngine.Vector2 center, UnityEngine.Vector2 position1, UnityEngine.Vector2 position2 ) {

        // Per its summary, deltaDistance is the change since the previous update: fingers 100
        // apart, then 120 apart, would give 20.
        this.deltaDistance = deltaDistance;
        this.center = center;
        this.position1 = position1;
        this.position2 = position2;
    }

    /// <summary>
    /// 相对与上一次 双指距离的变化
    /// </summary>
    public float deltaDistance { get; private set; }

    /// <summary>
    /// 双指缩放的中心点
    /// </summary>
    public UnityEngine.Vector2 center { get; private set; }

    /// <summary>
    /// 第一个指头的位置
    /// </summary>
    public UnityEngine.Vector2 position1 { get; private set; }

    /// <summary>
    /// 第二个指头的位置
    /// </summary>
    public UnityEngine.Vector2 position2 { get; private set; }
}
