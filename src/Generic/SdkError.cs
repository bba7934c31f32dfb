/*
 * Holds an error message, which GetErrorMessage returns unchanged.
 */
using System;

namespace QuareNex.Generic
{
  public class SdkError
  {
    private readonly String message;

    public SdkError(String message)
    {
      this.message = message;
    }

    public String GetErrorMessage()
    {
      return message;
    }
  }
}
