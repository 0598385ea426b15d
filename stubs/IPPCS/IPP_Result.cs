// Stand-in for the in-product purchase adapter's result codes.
namespace IPPCS
{
    public enum IPP_Result
    {
        IPP_RESULT_SUCCESS = 0,
        RESULT_OK = IPP_RESULT_SUCCESS,
        IPP_INVALID_REQUEST = 1,
        IPP_PARAM_INVAILD = 2
    }
}
