/*
 * Declares an empty base event class and a generic interface whose Wrap chains touch data.
 */
namespace Pelvavik.TouchInput
{
    public abstract class ITouchEvent {
    }


    public interface ITouchEventData<T> {
        T Wrap(T previous);
    }

}
