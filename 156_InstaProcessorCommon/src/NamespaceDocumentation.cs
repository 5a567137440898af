/*! \dir InstaProcessor.Common/InstaProcessor.Common/src
 *
 * \brief Source code for InstaProcessor.Common .
 */

namespace InstaProcessor.Common;
