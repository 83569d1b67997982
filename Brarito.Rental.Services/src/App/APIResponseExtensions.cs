/*
 * Copies the outcome of an APIResponse into a BaseResponse (success flag, errors, status code and
 * timing) and returns the same APIResponse so calls can be chained.
 */
namespace Brarito.Rental.Services.App
{
    public static class APIResponseExtensions
    {
        public static APIResponse<T> CopyTo<T>(this APIResponse<T> apiResponse, BaseResponse baseResponse)
        {
            // A null response is reported as a failed 500, and the null itself is returned.
            if (apiResponse == null)
            {
                baseResponse.Success = false;
                baseResponse.StatusCode = 500;
                return apiResponse;
            }

            baseResponse.Success = apiResponse.IsSuccessStatusCode;
            apiResponse.Errors.ForEach(x => baseResponse.Errors.Add(new Error {Code = x.Code, Message = x.Message}));
            baseResponse.StatusCode = (int)apiResponse.StatusCode;
            baseResponse.ResponseTime = apiResponse.ResponseTime;
            return apiResponse;
        }
    }
}
