/*
 * Coroutines that send the four saved-car calls to the per-user API. Each one builds its arguments
 * through the GarageApiRequestArgsMaker singleton and wraps them with ServerAPI.PostRequest under
 * an endpoint name. It then yields until SendRequest finishes, with the reply going into the
 * caller's answer container. They run only when driven as coroutines, so the container should be
 * read after the coroutine completes.
 */
using System.Collections;
using Tools;
using UnityEngine;
using UnityEngine.Networking;

namespace Garage
{
    public class GarageRequestsMaker
    {
        /// <summary>
        /// The iterator body runs on the first MoveNext, so the arguments reflect the scene at that
        /// moment, not when the enumerator was created.
        /// </summary>
        public static IEnumerator AddUCar<AnswerType>(ServerAPI.AnswerContainer<AnswerType> answerContainer) where AnswerType : GarageApiAnswers.AddUCarAnswer
        {
            Debug.Log("AddUCarRequest...");
            var request = ServerAPI.PostRequest<AnswerType>.CreateRequest(
                Singleton<ApiConfig>.Instance.GetApiUrlUser(), "AddUCar",
                Singleton<GarageApiRequestArgsMaker>.Instance.MakeArgsForAddUCar());
            yield return request.SendRequest(answerContainer);
        }

        /// <summary>
        /// Sends the same fields as AddUCar plus ucar_id naming the saved record to update.
        /// </summary>
        public static IEnumerator UpdateUCar<AnswerType>(ServerAPI.AnswerContainer<AnswerType> answerContainer, int updatableCarId) where AnswerType : GarageApiAnswers.UpdateUCarAnswer
        {
            Debug.Log("AddUCarRequest...");
            var request = ServerAPI.PostRequest<AnswerType>.CreateRequest(
                Singleton<ApiConfig>.Instance.GetApiUrlUser(), "UpdateUCar",
                Singleton<GarageApiRequestArgsMaker>.Instance.MakeArgsForUpdateUCar(updatableCarId));
            yield return request.SendRequest(answerContainer);
        }

        /// <summary>
        /// The type parameter must derive from GetUCarsAnswer, so the container holds saved-car
        /// records.
        /// </summary>
        public static IEnumerator GetUCars<AnswerType>(ServerAPI.AnswerContainer<AnswerType> answerContainer) where AnswerType : GarageApiAnswers.GetUCarsAnswer
        {
            Debug.Log("GetUCarsRequest...");
            var request = ServerAPI.PostRequest<AnswerType>.CreateRequest(
                Singleton<ApiConfig>.Instance.GetApiUrlUser(), "GetUCars",
                Singleton<GarageApiRequestArgsMaker>.Instance.MakeArgsForGetUCars());
            yield return request.SendRequest(answerContainer);
        }

        /// <summary>
        /// Sends only the token and the id of the saved record to remove.
        /// </summary>
        public static IEnumerator DeleteUCar<AnswerType>(ServerAPI.AnswerContainer<AnswerType> answerContainer, int removableCarId) where AnswerType : GarageApiAnswers.DeleteUCarAnswer
        {
            Debug.Log("DeleteUCarRequest...");
            var request = ServerAPI.PostRequest<AnswerType>.CreateRequest(
                Singleton<ApiConfig>.Instance.GetApiUrlUser(), "DeleteUCar",
                Singleton<GarageApiRequestArgsMaker>.Instance.MakeArgsForDeleteUCar(removableCarId));
            yield return request.SendRequest(answerContainer);
        }

    }
}
